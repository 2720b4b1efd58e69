using System;

namespace UMod.Exceptions
{
	/// <summary>
	/// Thrown when the mod server has not been set up, with a default message if none is given.
	/// </summary>
	[Serializable]
	public sealed class InvalidModServerException : InvalidOperationException
	{
		private const string msg = "The mod server is invalid";

		public InvalidModServerException() : base(msg) { }
		public InvalidModServerException(string message) : base(message) { }
		public InvalidModServerException(string message, Exception inner) : base(message, inner) { }
	}
}
