using System;

namespace UMod.Exceptions
{
	/// <summary>
	/// Thrown when mod data or a mod command line is not in the expected format, with a default message if none is given.
	/// </summary>
	[Serializable]
	public sealed class ModFormatException : FormatException
	{
		private const string msg = "The mod data is not in a valid format";

		public ModFormatException() : base(msg) { }
		public ModFormatException(string message) : base(message) { }
		public ModFormatException(string message, Exception inner) : base(message, inner) { }
	}
}
