/*
 * A NotSupportedException for mod features that are not supported; the parameterless constructor
 * supplies a fixed default message.
 */
using System;

namespace UMod.Exceptions
{
	[Serializable]
	public sealed class ModNotSupportedException : NotSupportedException
	{
		private const string msg = "The requested feature is not supported";

		public ModNotSupportedException() : base(msg) { }
		public ModNotSupportedException(string message) : base(message) { }
		public ModNotSupportedException(string message, Exception inner) : base(message, inner) { }
	}
}
