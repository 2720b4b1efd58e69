/*
 * Declares lookup and loading over a mod's asset collection: existence checks, name listings,
 * searches by name, extension or folder, and single-asset load, async load and instantiate
 * overloads, each keyed either by a name or path string or by an integer asset ID.
 */
using UnityEngine;

namespace UMod
{
   public interface IModAssets
   {
      /// <summary>
      /// Shares its name with the asset permission declared on IModSecurity.
      /// </summary>
      bool CanLoadAssets { get; }
      int AssetCount { get; }
      bool Exists(string nameOrPath);
      bool Exists(int assetID);
      string[] FindAllNames();
      string[] FindAllRelativeNames();
      IModAsset[] FindAll();
      IModAsset[] FindAllWithName(string name);
      IModAsset[] FindAllWithExtension(string extension);
      IModAsset[] FindAllInFolder(string path);
      IModAsset[] FindAllInFolderWithExtension(string path, string extension);
      IModAsset Find(string nameOrPath);
      IModAsset Find(int assetID);
      /// <summary>
      /// Object resolves to UnityEngine.Object, as only the UnityEngine namespace is imported.
      /// </summary>
      Object Load(string nameOrPath);
      Object Load(int assetID);
      T Load<T>(string nameOrPath) where T : UnityEngine.Object;
      T Load<T>(int assetID) where T : UnityEngine.Object;
      /// <summary>
      /// Async loads hand their result to the callback instead of returning it.
      /// </summary>
      void LoadAsync(string nameOrPath, System.Action<Object> callback);
      void LoadAsync(int assetID, System.Action<Object> callback);
      void LoadAsync<T>(string nameOrPath, System.Action<T> callback) where T : UnityEngine.Object;
      void LoadAsync<T>(int assetID, System.Action<T> callback) where T : UnityEngine.Object;
      Object Instantiate(string nameOrPath);
      Object Instantiate(string nameOrPath, Vector3 position, Quaternion rotation);
      Object Instantiate(int assetID);
      Object Instantiate(int assetID, Vector3 position, Quaternion rotation);
      T Instantiate<T>(string nameOrPath) where T : UnityEngine.Object;
      T Instantiate<T>(string nameOrPath, Vector3 position, Quaternion rotation) where T : UnityEngine.Object;
      T Instantiate<T>(int assetID) where T : UnityEngine.Object;
      T Instantiate<T>(int assetID, Vector3 position, Quaternion rotation) where T : UnityEngine.Object;
   }
}
