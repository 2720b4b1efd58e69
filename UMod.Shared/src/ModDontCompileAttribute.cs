using System;

namespace UMod.Shared
{
	/// <summary>
	/// This Attribute provides a way to mark classes to bypass specific passes
	/// that have been defined during the ModImporters compilation.
	/// Ie, it can be used to allow classes to bypass obfuscation, or to ignore
	/// security passes
	/// </summary>
	[AttributeUsageAttribute(AttributeTargets.Class)]
	public sealed class ModDontCompileAttribute : Attribute
	{
		/// <summary>
		/// Creates a new instance
		/// </summary>
		public ModDontCompileAttribute()
		{
		}
	}
}
