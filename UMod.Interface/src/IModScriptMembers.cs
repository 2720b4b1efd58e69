/*
 * Declares string-keyed reads and writes of script members, by indexer or methods.
 */
namespace UMod.Interface
{
   public interface IModScriptMembers
   {
      object this[string magicString] { get; set; }

      object GetValue(string magicString);
      T GetValue<T>(string magicString);
      void SetValue(string magicString, object value);
   }
}
