using System;
using System.Reflection;

using UMod.Shared;
using UMod.Exceptions;

namespace UMod.Scripting.Magic.Resolve
{
    /// <summary>
    /// Resolves access exposure settings via reflection with magic resolvers
    /// </summary>
    internal static class ExposeResolver
    {
        /// <summary>
        /// Validates whether a script field can be accessed, if not a security exception is raised
        /// This call succeeds silently
        /// </summary>
        /// <param name="info">The magic field</param>
        public static void ValidateExposedType(FieldInfo info)
        {
            bool passed = false;
            // The class check comes first. A member whose declaring type lacks ModClass throws
            // before any setting is read.
            ModClassAttribute clazzInfo = ValidateExposedClass(info);

            // Each expose flag is tested on its own, and any one that grants access is enough.
            if ((clazzInfo.ExposeSettings & ModClassExpose.Public) != 0)
            {
                if (info.IsPublic)
                    passed = true;
            }

            if ((clazzInfo.ExposeSettings & ModClassExpose.NonPublic) != 0)
            {
                // Only private members count here. Protected or internal members pass only through
                // the ModAttribute setting.
                if (info.IsPrivate)
                    passed = true;
            }

            if ((clazzInfo.ExposeSettings & ModClassExpose.ModAttribute) != 0)
            {
                // When ModAttribute is set, the member must carry the attribute or this throws,
                // even if Public or NonPublic already passed.
                ValidateModAttribute<ModFieldAttribute>(info);
                passed = true;
            }

            if (!passed)
            {
                RaiseProtectionAccessorException();
            }
        }

        /// <summary>
        /// Validates whether a script property can be accessed, if not a security exception is raised
        /// This call succeeds silently
        /// </summary>
        /// <param name="info">The magic field</param>
        /// <param name="write">Whether the property is to be set rather than read</param>
        public static void ValidateExposedType(PropertyInfo info, bool write)
        {
            bool passed = false;
            ModClassAttribute clazzInfo = ValidateExposedClass(info);
            // Passing true makes non-public accessors visible, so private getters and setters can
            // be checked.
            MethodInfo getter = info.GetGetMethod(true);
            MethodInfo setter = info.GetSetMethod(true);
            // Only the accessor that is used is checked, where the property has it.
            if (write && setter != null)
                getter = null;
            if (!write && getter != null)
                setter = null;

            if ((clazzInfo.ExposeSettings & ModClassExpose.Public) != 0)
            {
                // A public getter with a private setter passes for reads only.
                if ((getter != null && getter.IsPublic) || (setter != null && setter.IsPublic))
                    passed = true;
            }

            if ((clazzInfo.ExposeSettings & ModClassExpose.NonPublic) != 0)
            {
                if ((getter != null && getter.IsPrivate) || (setter != null && setter.IsPrivate))
                    passed = true;
            }

            if ((clazzInfo.ExposeSettings & ModClassExpose.ModAttribute) != 0)
            {
                ValidateModAttribute<ModPropertyAttribute>(info);
                passed = true;
            }

            if (!passed)
            {
                RaiseProtectionAccessorException();
            }
        }

        /// <summary>
        /// Validates whether a script method can be accessed, if not a security exception is raised
        /// This call succeeds silently
        /// </summary>
        /// <param name="info">The magic field</param>
        public static void ValidateExposedType(MethodInfo info)
        {
            bool passed = false;
            ModClassAttribute clazzInfo = ValidateExposedClass(info);

            if ((clazzInfo.ExposeSettings & ModClassExpose.Public) != 0)
            {
                if (info.IsPublic)
                    passed = true;
            }

            if((clazzInfo.ExposeSettings & ModClassExpose.NonPublic) != 0)
            {
                if (info.IsPrivate)
                    passed = true;
            }

            if ((clazzInfo.ExposeSettings & ModClassExpose.ModAttribute) != 0)
            {
                ValidateModAttribute<ModMethodAttribute>(info);
                passed = true;
            }

            if(!passed)
            {
                RaiseProtectionAccessorException();
            }
        }

        private static ModClassAttribute ValidateExposedClass(MemberInfo member)
        {
            ModClassAttribute attrib = ModReflect.GetAttribute<ModClassAttribute>(member.DeclaringType, true);
            if(attrib == null)
            {
                throw new ModSecurityException("The script class is not marked with the 'ModClass' attribute");
            }
            return attrib;
        }

        private static void ValidateModAttribute<T>(MemberInfo member) where T : Attribute
        {
            // With inherit set to true, the attribute may also be found on ancestors of the
            // member.
            if(Attribute.GetCustomAttribute(member, typeof(T), true) == null)
            {
                throw new ModSecurityException(string.Format("The script {0} was located but is not marked with the '{1}' attribute", member.MemberType, typeof(T).Name));
            }
        }

        /// <summary>
        /// This always throws; the callers rely on it never returning.
        /// </summary>
        private static void RaiseProtectionAccessorException()
        {
            throw new ModSecurityException("The script member was located but is not exposed due to its protection level");
        }
    }
}
