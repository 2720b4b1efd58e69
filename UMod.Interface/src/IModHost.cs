namespace UMod.Interface
{
   /// <summary>
   /// Interface for UMod to take control of ModHost.
   /// </summary>
   public interface IModHost
   {
      /// <summary>
      /// Lets a mod drive the host that runs it, including unloading itself and switching scenes.
      /// </summary>
      void UnloadMod();
      void DestroyModObjects();
      void LoadDefaultScene();
      void LoadScene(string name);
   }
}
