namespace UMod.Interface
{
   /// <summary>
   /// Security switches that decide what a mod may do.
   /// </summary>
   public interface IModSecurity
   {
      bool CanLoadAssets { get; }
      bool CanLoadRawAssets { get; }
      bool CanLoadScenes { get; }
      // Scripts
      bool CanAccessScripts { get; }
      /// <summary>
      /// Finer switches covering fields, properties and methods inside script access.
      /// </summary>
      bool CanAccessScriptFields { get; }
      bool CanAccessScriptProperties { get; }
      bool CanAccessScriptMethods { get; }
      /// <summary>
      /// Can mods access the local device directory?
      /// </summary>
      bool CanAccessHardDrive { get; }
   }
}
