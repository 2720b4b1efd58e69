/*
 * Invokes a game method by reflection for the magic resolver, once the member is confirmed as a
 * method, its exposure is validated and enough arguments are supplied.
 */
using System;
using System.Reflection;

using UMod.Exceptions;

using UnityEngine;

namespace UMod.Scripting.Magic.Resolve
{
    internal sealed class MethodResolve : IMemberResolve
    {
        public bool CanResolve(MagicResolveType type)
        {
            return type == MagicResolveType.MethodInvoke;            
        }

        public object ResolveMember(MagicResolveType expectedType, MemberInfo info, object instance)
        {
            // Passes an empty argument list, so only parameterless methods can be invoked through
            // this overload.
            return ResolveMember(expectedType, info, instance, new object[] { });
        }

        public object ResolveMember(MagicResolveType expectedType, MemberInfo info, object instance, params object[] values)
        {
            MethodInfo method = MethodOrThrow(info);
            ExposeResolver.ValidateExposedType(method);

            // Other resolve types only log a message and return null; CanResolve accepts
            // MethodInvoke alone.
            if(expectedType == MagicResolveType.MethodInvoke)
            {
                MatchArgumentsOrThrow(method, values);
                // Returns whatever the method returns, or null for a void method.
                return method.Invoke(instance, values);
            }
            else
            {
                Debug.Log("Failed to match type");
            }
            return null;
        }

        private MethodInfo MethodOrThrow(MemberInfo info)
        {
            if (info == null)
                throw new ModReflectionException("Expected valid member info");
            MethodInfo method = info as MethodInfo;
            if (!(info is MethodInfo))
                throw new ModReflectionException("Expected member as method");
            return method;
        }

        private void MatchArgumentsOrThrow(MethodInfo method, params object[] values)
        {
            ParameterInfo[] args = method.GetParameters();
            if(values == null && args == null)
            {
                return;
            }
            else if (values == null && args.Length != 0)
            {
                throw new ModReflectionException("Expected arguments for method, none supplied");
            }

            // Only too few values are rejected: with 2 parameters and 1 value this throws, while 2
            // parameters and 3 values pass this check and are left to MethodInfo.Invoke. A null
            // value list counts as zero supplied.
            int len = args.Length;
            int supplied = values == null ? 0 : values.Length;
            if(supplied < len)
            {
                throw new ModReflectionException("Expected arguments for method, too few supplied");
            }
        }
    }
}
