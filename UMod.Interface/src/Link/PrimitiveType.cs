/*
 * Declares a public enum distinguishing value types from enum types.
 */
namespace UMod.Interface.Link
{
   public enum PrimitiveType
   {
      ValueType,
      EnumType,
   }
}
