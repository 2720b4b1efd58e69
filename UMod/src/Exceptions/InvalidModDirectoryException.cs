using System;

namespace UMod.Exceptions
{
	/// <summary>
	/// Thrown when the mod directory is not set up, not absolute or does not exist, with a default message if none is given.
	/// </summary>
	[Serializable]
	public sealed class InvalidModDirectoryException : InvalidOperationException
	{
		private const string msg = "The mod directory is invalid";

		public InvalidModDirectoryException() : base(msg) { }
		public InvalidModDirectoryException(string message) : base(message) { }
		public InvalidModDirectoryException(string message, Exception inner) : base(message, inner) { }
	}
}
