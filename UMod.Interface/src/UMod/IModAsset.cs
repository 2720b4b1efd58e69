/*
 * Declares a single mod asset: its identity and naming, its load state, synchronous or
 * callback-based loading with optional caching, and instantiation with or without a position and
 * rotation.
 */
using UnityEngine;

namespace UMod
{
   public interface IModAsset
   {
      int AssetID { get; }
      string FullName { get; }
      string RelativeName { get; }
      string Name { get; }
      string Extension { get; }
      bool IsLoaded { get; }
      bool IsAlive { get; }
      /// <summary>
      /// Object resolves to UnityEngine.Object here, since only UnityEngine is imported.
      /// </summary>
      Object AssetObject { get; }
      Object Load(bool allowCaching = true);
      T Load<T>(bool allowCaching = true) where T : UnityEngine.Object;
      void LoadAsync(System.Action<Object> callback, bool allowCaching = true);
      void LoadAsync<T>(System.Action<T> callback, bool allowCaching = true) where T : UnityEngine.Object;
      Object Instantiate();
      T Instantiate<T>() where T : UnityEngine.Object;
      Object Instantiate(Vector3 position, Quaternion rotation);
      T Instantiate<T>(Vector3 position, Quaternion rotation) where T : UnityEngine.Object;
   }
}
