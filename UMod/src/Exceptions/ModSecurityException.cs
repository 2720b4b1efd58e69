using System;

namespace UMod.Exceptions
{
	/// <summary>
	/// Thrown when a mod asks for something the security settings do not allow, with a default message if none is given.
	/// </summary>
	[Serializable]
	public sealed class ModSecurityException : System.Security.SecurityException
	{
		private const string msg = "The operation breaches the mod security policy";

		public ModSecurityException() : base(msg) { }
		public ModSecurityException(string message) : base(message) { }
		public ModSecurityException(string message, Exception inner) : base(message, inner) { }
	}
}
