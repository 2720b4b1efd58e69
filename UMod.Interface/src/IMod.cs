namespace UMod.Interface
{
   /// <summary>
   /// Interface for UMod API.
   /// </summary>
   public interface IMod
   {
      /// <summary>
      /// Lifecycle hooks a mod implements, called at load, on each update and at unload.
      /// </summary>
      void OnModLoaded();
      void OnModUpdate();
      void OnModUnload();
   }
}
