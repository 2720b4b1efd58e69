/*
 * Shared types for the Magic scripting layer: usage bit flags, the kinds of member access a
 * resolve can perform, and interfaces for linked invokers, member resolvers and name-indexed
 * member proxies with an inherited or declared bind mode.
 */
using System;
using System.Reflection;

namespace UMod.Scripting.Magic
{
	[Serializable]
	[Flags]
	internal enum MagicUsage
	{
		/// <summary>
		/// Zero is the empty flag set, so Unknown means no bit is set; Object | Member is 5.
		/// </summary>
		Unknown = 0,

		Object = 1,

		Script = 2,

		Member = 4
	}

	internal enum MagicResolveType
	{
		AutoDetect,

		FieldGet,

		FieldSet,

		PropertyGet,

		PropertySet,

		MethodInvoke
	}

	internal interface IMagic
	{
		bool IsLinked { get; }

		object Invoke(MagicResolveType resolve = MagicResolveType.AutoDetect, params object[] args);
	}

	namespace Resolve
	{
		internal interface IMemberResolve
		{
			object ResolveMember(MagicResolveType expectedType, MemberInfo info, object instance);

			object ResolveMember(MagicResolveType expectedType, MemberInfo info, object instance, params object[] values);

			bool CanResolve(MagicResolveType type);
		}
	}
}

namespace UMod.Scripting
{
	public enum BindMode
	{
		Inherited,

		Declared
	}

	public interface IMemberProxy
	{
		object this[string name] { get; set; }

		object this[string name, BindMode mode] { get; set; }
	}
}
