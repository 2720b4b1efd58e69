/*
 * Reads or writes a game property by reflection for the magic resolver, checking exposure against
 * the accessor that the operation uses.
 */
using System.Reflection;

using UMod.Exceptions;

namespace UMod.Scripting.Magic.Resolve
{
    internal sealed class PropertyResolve : IMemberResolve
    {
        public bool CanResolve(MagicResolveType type)
        {
            switch(type)
            {
                case MagicResolveType.PropertyGet:
                case MagicResolveType.PropertySet:
                    return true;
                default:
                    return false;
            }
        }

        public object ResolveMember(MagicResolveType expectedType, MemberInfo info, object instance)
        {
            // Supplies an empty argument list, so a PropertySet through this overload fails in
            // ValueOrThrow.
            return ResolveMember(expectedType, info, instance, new object[] { });
        }

        public object ResolveMember(MagicResolveType expectedType, MemberInfo info, object instance, params object[] values)
        {
            PropertyInfo property = PropertyOrThrow(info);            
            // The write flag is true only for PropertySet, so ExposeResolver judges the setter for
            // writes and the getter for every other resolve type.
            ExposeResolver.ValidateExposedType(property, expectedType == MagicResolveType.PropertySet);

            switch (expectedType)
            {
                case MagicResolveType.PropertyGet:
                    // A property with no getter, such as one with only a setter, raises
                    // ModReflectionException rather than reaching GetValue.
                    if (!property.CanRead)
                        throw new ModReflectionException("Expected property to have getter");
                    return property.GetValue(instance, null);
                case MagicResolveType.PropertySet:
                    if (!property.CanWrite)
                        throw new ModReflectionException("Expected property to have setter");
                    // Only the first value is assigned and any extra values are ignored; a
                    // PropertySet returns null.
                    object value = ValueOrThrow(values);
                    property.SetValue(instance, value, null);
                    return null;
            }
            // Resolve types other than the two property ones return null without any access.
            return null;
        }

        private PropertyInfo PropertyOrThrow(MemberInfo info)
        {
            if (info == null)
                throw new ModReflectionException("Expected valid member info");
            PropertyInfo property = info as PropertyInfo;
            // Null and non-property members raise ModReflectionException.
            if (!(info is PropertyInfo))
                throw new ModReflectionException("Expected member as property");
            return property;
        }

        private object ValueOrThrow(object[] values)
        {
            if (values == null || values.Length == 0)
                throw new ModReflectionException("Expected non-null arguments supplied to property");
            return values[0];
        }
    }
}
