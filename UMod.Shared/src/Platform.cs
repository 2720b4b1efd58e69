using System;

namespace UMod.Shared
{
	/// <summary>
	/// The platforms a mod can target; editors carry their OS flag and the Editor flag
	/// </summary>
	[Flags]
	public enum Platform
	{
		Unknown = 0,

		Windows = 1,

		Mac = 2,

		Linux = 4,

		Editor = 8
	}
}
