using System;

namespace UMod.Exceptions
{
	/// <summary>
	/// Thrown when a mod's content is used after the mod was unloaded, with a default message if none is given.
	/// </summary>
	[Serializable]
	public sealed class ModNotLoadedException : InvalidOperationException
	{
		private const string msg = "The mod is not loaded";

		public ModNotLoadedException() : base(msg) { }
		public ModNotLoadedException(string message) : base(message) { }
		public ModNotLoadedException(string message, Exception inner) : base(message, inner) { }
	}
}
