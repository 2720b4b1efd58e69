using System.Reflection;

namespace UMod.Scripting.Magic
{
    /// <summary>
    /// A thin layer of abstraction between the 'real' game class and a magic link
    /// This allows us to resolve and evaluate game members via the magic syntax
    /// </summary>
    internal sealed class MagicLink : IMagic
    {
        /// <summary>
        /// Gets the magic link instance object
        /// This may return null if not linked with an active object
        /// </summary>
        public object LinkedInstance
        {
            get;
        }

        /// <summary>
        /// Gets the reflection member type of this link
        /// Returns MemberTypes.All if no member is linked
        /// </summary>
        public MemberTypes LinkedType
        {
            get
            {
                // No single member kind equals MemberTypes.All, so it serves as the value for
                // nothing linked. When several members are linked, only the first one's kind is
                // reported.
                if (linkedMembers == null || linkedMembers.Length == 0)
                    return MemberTypes.All;
                return linkedMembers[0].MemberType;
            }
        }

        /// <summary>
        /// Gets whether this link is linked with an active instance and member
        /// </summary>
        public bool IsLinked
        {
            get
            {
                // A null instance makes the link count as unlinked even when the member is static,
                // so Invoke returns null for it.
                return linkedMembers != null && linkedMembers.Length != 0 && LinkedInstance != null;
            }
        }

        /// <summary>
        /// Reflection members on the instance properly linked during resolve
        /// </summary>
        private readonly MemberInfo[] linkedMembers;

        /// <summary>
        /// Constructs a new link
        /// </summary>
        /// <param name="member">The linked member reflection info</param>
        /// <param name="instance">The target instance on this member</param>
        public MagicLink(MemberInfo member, object instance)
        {
            linkedMembers = new MemberInfo[] { member };
            LinkedInstance = instance;
        }

        /// <summary>
        /// Constructs a new link
        /// </summary>
        /// <param name="members">The linked member reflection infos</param>
        /// <param name="instance">The target instance on this member</param>
        public MagicLink(MemberInfo[] members, object instance)
        {
            linkedMembers = members;
            LinkedInstance = instance;
        }


        /// <summary>
        /// Invokes the magic resolve for this link
        /// Returns null if this link is not linked
        /// </summary>
        /// <param name="resolve">The resolving type of this magic link</param>
        /// <param name="args">An list of arguments to be supplied to this magic link</param>
        /// <returns>An object returned by the magical proxy</returns>
        public object Invoke(MagicResolveType resolve, params object[] args)
        {
            if (!IsLinked)
                return null;
            return MagicEvaluator.Evaluate(this, resolve, args);
        }

        /// <summary>
        /// Locates an associated linked member
        /// </summary>
        /// <param name="args">A list of arguments supplied</param>
        /// <returns>A matched linked member</returns>
        public MemberInfo LinkedMember(params object[] args)
        {
            if (linkedMembers == null)
                return null;
            // A lone member is returned without looking at the arguments or at its member kind.
            if (linkedMembers.Length == 1)
                return linkedMembers[0];
            // With several members, the first method whose parameter count equals the argument
            // count wins. Parameter types are not compared and non-methods are skipped. For
            // example, with Foo(int) and Foo(int, int) and args { 3 }, this gives Foo(int).
            foreach(MemberInfo member in linkedMembers)
            {
                if(member is MethodInfo)
                {
                    MethodInfo method = member as MethodInfo;
                    // Null arguments count as none, so only a parameterless overload can match.
                    if (args == null)
                        args = new object[] { };
                    if (method.GetParameters().Length == args.Length)
                        return method;
                }
            }
            // No overload has a matching arity.
            return null;
        }
    }
}
