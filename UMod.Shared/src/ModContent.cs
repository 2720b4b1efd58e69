using System;

namespace UMod.Shared
{
	/// <summary>
	/// The content mask of a mod, stored in its descriptor
	/// </summary>
	[Flags]
	public enum ModContent
	{
		Assets = 1,

		Scenes = 2
	}

	/// <summary>
	/// The kind of content a mod file, or a block of it, carries
	/// </summary>
	[Flags]
	public enum ContentType
	{
		Assets = 1,

		Scenes = 2
	}

	/// <summary>
	/// Whether a mod file was built with debug information
	/// </summary>
	public enum DebugType
	{
		Release,

		Debug
	}
}
