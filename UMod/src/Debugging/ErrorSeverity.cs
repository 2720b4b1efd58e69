/*
 * Three severity levels for reported problems, valued 0 to 2 in declaration order.
 */
using System;

namespace UMod.Debugging
{
	[Serializable]
	public enum ErrorSeverity
	{
		Warning,

		Error,

		Exception
	}
}
