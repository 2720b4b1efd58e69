using System;

namespace UMod.Exceptions
{
	/// <summary>
	/// Thrown when a game script member is reached by text key in a way it cannot be used, with a default message if none is given.
	/// </summary>
	[Serializable]
	public sealed class ModReflectionException : InvalidOperationException
	{
		private const string msg = "The script member could not be reflected as requested";

		public ModReflectionException() : base(msg) { }
		public ModReflectionException(string message) : base(message) { }
		public ModReflectionException(string message, Exception inner) : base(message, inner) { }
	}
}
