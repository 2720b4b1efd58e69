/*
 * Reads or writes a game field by reflection for the magic resolver, after checking that the field
 * is exposed to mods.
 */
using System.Reflection;

using UMod.Exceptions;

namespace UMod.Scripting.Magic.Resolve
{
    internal sealed class FieldResolver : IMemberResolve
    {
        public bool CanResolve(MagicResolveType type)
        {
            switch(type)
            {
                case MagicResolveType.FieldGet:
                case MagicResolveType.FieldSet:
                    return true;
                default:
                    return false;
            }
        }

        public object ResolveMember(MagicResolveType expectedType, MemberInfo info, object instance)
        {
            // Supplies an empty argument list, so a FieldSet through this overload fails in
            // ValueOrThrow.
            return ResolveMember(expectedType, info, instance, new object[] { });
        }

        public object ResolveMember(MagicResolveType expectedType, MemberInfo info, object instance, params object[] values)
        {
            FieldInfo field = FieldOrThrow(info);            
            // The exposure check throws ModSecurityException before the field is touched, for
            // reads and writes alike.
            ExposeResolver.ValidateExposedType(field);

            switch (expectedType)
            {
                case MagicResolveType.FieldGet:
                    return field.GetValue(instance);
                case MagicResolveType.FieldSet:
                    // Only the first value is used and any extra values are ignored; a FieldSet
                    // always returns null.
                    object value = ValueOrThrow(values);
                    field.SetValue(instance, value);
                    return null;
            }
            // Any resolve type other than FieldGet or FieldSet returns null without access;
            // CanResolve reports these as unsupported.
            return null;
        }

        private FieldInfo FieldOrThrow(MemberInfo info)
        {
            if (info == null)
                throw new ModReflectionException("Expected valid member info");
            FieldInfo field = info as FieldInfo;
            // Null and non-field members raise ModReflectionException instead of returning null.
            if (!(info is FieldInfo))
                throw new ModReflectionException("Expected member as field");
            return field;
        }

        private object ValueOrThrow(object[] values)
        {
            if (values == null || values.Length == 0)
                throw new ModReflectionException("Expected non-null arguments supplied to field");
            return values[0];
        }
    }
}
