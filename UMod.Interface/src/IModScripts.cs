/*
 * Declares access to script members by string key: fields and properties through
 * IModScriptMembers, and methods through Invoke and InvokeReturn overloads.
 */
namespace UMod.Interface
{
   public interface IModScripts
   {
      IModScriptMembers Field { get; }
      IModScriptMembers Property { get; }
      void Invoke(string magicString);
      void Invoke(string magicString, object param);
      /// <summary>
      /// A call with exactly one argument binds to the single-object overload instead of this
      /// params form.
      /// </summary>
      void Invoke(string magicString, params object[] param);
      object InvokeReturn(string magicString);
      object InvokeReturn(string magicString, object param);
      object InvokeReturn(string magicString, params object[] param);
      T InvokeReturn<T>(string magicString);
      T InvokeReturn<T>(string magicString, object param);
      T InvokeReturn<T>(string magicString, params object[] param);
   }
}
