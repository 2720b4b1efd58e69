using System;

namespace UMod.Exceptions
{
	/// <summary>
	/// Thrown when a path does not point to a valid mod, with a default message if none is given.
	/// </summary>
	[Serializable]
	public sealed class InvalidModPathException : ArgumentException
	{
		private const string msg = "The path does not point to a valid mod";

		public InvalidModPathException() : base(msg) { }
		public InvalidModPathException(string message) : base(message) { }
		public InvalidModPathException(string message, Exception inner) : base(message, inner) { }
	}
}
