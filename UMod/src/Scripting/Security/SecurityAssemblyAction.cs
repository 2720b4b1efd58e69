/*
 * Three actions for an assembly, hard fail, disable or continue, numbered 0 to 2.
 */
using System;

namespace UMod.Scripting.Security
{
	[Serializable]
	public enum SecurityAssemblyAction
	{
		HardFail,

		Disable,

		Continue,
	}
}
