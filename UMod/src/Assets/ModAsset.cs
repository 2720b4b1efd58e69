/*
 * Wraps one named entry of a loaded AssetBundle, loading its object on demand and optionally
 * caching it. The blocking and callback-based load paths share the single cached object field. The
 * typed overloads and the Instantiate methods all route through these two paths, so Instantiate
 * reuses the cached object when there is one. Every load first checks that the bundle reference is
 * still set and throws ModNotLoadedException if it is not. The callback path hands a coroutine to
 * ModRoutine; the coroutine polls the bundle request each frame and then reports the object.
 */
using System;
using System.Collections;
using System.IO;
using UMod.Exceptions;
using UMod.Shared;
using UnityEngine;

namespace UMod.Assets
{
	public sealed class ModAsset : IModAsset
	{
		#region Asset Information

		private int assetID = -1;
		private string fullName = string.Empty;
		private string relativeName = string.Empty;
		private string name = string.Empty;
		private string extension = string.Empty;

		public int AssetID { get { return assetID; } }
		public string FullName { get { return fullName; } }
		public string RelativeName { get { return relativeName; } }
		public string Name { get { return name; } }
		public string Extension { get { return extension; } }

		#endregion

		/// <summary>
		/// Reflects only the cached field, so it becomes true after any successful blocking load or
		/// any cached async load.
		/// </summary>
		public bool IsLoaded { get { return assetObject != null; } }
		public bool IsAlive { get { return assets != null; } }

		private AssetBundle assets;
		private UnityEngine.Object assetObject;

		public UnityEngine.Object AssetObject { get { return Load(); } }

		internal ModAsset(AssetBundle bundle, int assetID, string fullName, string relativeName)
		{
			assets = bundle;
			this.assetID = assetID;
			this.relativeName = relativeName;
			this.fullName = fullName;
			// For example, a fullName of "assets/mod/tree.prefab" gives name "tree" and extension
			// ".prefab".
			name = Path.GetFileNameWithoutExtension(fullName);
			extension = Path.GetExtension(fullName);
		}

		public override string ToString()
		{
			return string.Format("{0}({1})", GetType().Name, relativeName);
		}

		public UnityEngine.Object Load(bool allowCaching = true)
		{
			if (!IsAlive)
			{
				throw new ModNotLoadedException(string.Format("The mod owning the asset '{0}' has been unloaded", relativeName));
			}

			if (allowCaching && assetObject != null)
			{
				return assetObject;
			}

			// Runs on a cache miss and on every non-caching call, so allowCaching false still
			// replaces the cached object, and a null result clears it.
			assetObject = assets.LoadAsset(fullName);

			return assetObject;
		}

		public void LoadAsync(Action<UnityEngine.Object> callback, bool allowCaching = true)
		{
			if (!IsAlive)
			{
				throw new ModNotLoadedException(string.Format("The mod owning the asset '{0}' has been unloaded", relativeName));
			}

			if (allowCaching && assetObject != null)
			{
				callback(assetObject);
				return;
			}

			// The cache is filled only when caching is allowed and the result is non-null, so a
			// failed async load keeps any object loaded earlier.
			ModRoutine.startCoroutine(LoadAsyncRoutine<UnityEngine.Object>(fullName, (UnityEngine.Object result) =>
			{
				// Don't overwrite existing objects
				if (allowCaching && result != null)
				{
					assetObject = result;
				}

				callback(result);
			}));
		}

		/// <summary>
		/// The as cast gives null, not an exception, when the loaded object is not a T.
		/// </summary>
		public T Load<T>(bool allowCaching = true) where T : UnityEngine.Object
		{
			return Load(allowCaching) as T;
		}

		public void LoadAsync<T>(Action<T> callback, bool allowCaching = true) where T : UnityEngine.Object
		{
			LoadAsync((UnityEngine.Object result) => callback(result as T), allowCaching);
		}

		public UnityEngine.Object Instantiate()
		{
			// AssetObject calls Load with caching allowed, so repeated instantiation reads from
			// the bundle once, and it throws ModNotLoadedException once the bundle is gone.
			return UnityEngine.Object.Instantiate(AssetObject);
		}
		
		public UnityEngine.Object Instantiate(Vector3 position, Quaternion rotation)
		{
			return UnityEngine.Object.Instantiate(AssetObject, position, rotation);
		}

		public T Instantiate<T>() where T : UnityEngine.Object
		{
			return Instantiate() as T;
		}

		public T Instantiate<T>(Vector3 position, Quaternion rotation) where T : UnityEngine.Object
		{
			return Instantiate(position, rotation) as T;
		}

		/// <summary>
		/// Yields null until the request reports isDone, resuming once per frame, then casts the
		/// asset and runs the callback on the frame the completion is seen.
		/// </summary>
		private IEnumerator LoadAsyncRoutine<T>(string name, Action<T> callback) where T : UnityEngine.Object
		{
			var result = assets.LoadAssetAsync<T>(name);

			while (!result.isDone)
			{
				yield return null;
			}

			callback((T)result.asset);
		}
	}
}
