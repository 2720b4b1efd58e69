/*
 * Builds a list of every asset in a loaded AssetBundle when it is constructed, and uses each
 * entry's array index as its asset ID. Lookups by ID, full path, relative path, name, extension or
 * folder all search that list. The Load, LoadAsync and Instantiate overloads resolve through the
 * two Find methods and pass the work to the found asset; if nothing is found they return null or
 * call back with null. An AssetTracker listens to static creation and destruction events, so
 * Dispose can unsubscribe it and destroy the objects it still holds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace UMod.Assets
{
	internal sealed class AssetHandler : IModAssets, IDisposable
	{
		public bool CanLoadAssets {  get { return true; } }

		public int AssetCount { get { return modAssets.Length; } }

		#region Fields

		private readonly Shared.Cache<string, UnityEngine.Object> cache = new Shared.Cache<string, UnityEngine.Object>();

		private readonly AssetTracker tracker = new AssetTracker();

		private AssetBundle bundle;

		private ModAsset[] modAssets = new ModAsset[0];

		#endregion

		#region Main

		/// <summary>
		/// The relative name drops the first modFolderRelative.Length + 1 characters, then the
		/// extension. With folder "assets/mymod" (12 characters), "assets/mymod/textures/wood.png"
		/// loses 13 characters and becomes "textures/wood". The characters are removed by count
		/// alone, without comparing them to the folder.
		/// </summary>
		public AssetHandler(AssetBundle bundle, string modFolderRelative)
		{
			this.bundle = bundle;

			string[] names = bundle.GetAllAssetNames();

			modAssets = new ModAsset[names.Length];

			for (int i = 0; i < modAssets.Length; i++)
			{
				string fullName = names[i];
				string relativeName = fullName;

				try
				{
					// A name shorter than that prefix makes Remove throw, and so does a null
					// folder. The empty catch then leaves relativeName as the full name.
					relativeName = fullName.Remove(0, (modFolderRelative.Length + 1));
					relativeName = Path.ChangeExtension(relativeName, null);
				}
				catch { }

				// Passing i makes each entry's ID equal its index, which Find(int) relies on.
				modAssets[i] = new ModAsset(bundle, i, fullName, relativeName);
			}
		}

		public void Dispose()
		{
			// Unsubscribes the tracker and destroys the objects it still holds. Until then, the
			// static events keep the tracker reachable and recording.
			tracker.UnloadTracker();
		}

		public bool Exists(string nameOrPath)
		{
			return Find(nameOrPath) != null;
		}

		public bool Exists(int assetID)
		{
			return Find(assetID) != null;
		}

		public string[] FindAllNames()
		{
			string[] names = new string[modAssets.Length];

			for (int i = 0; i < names.Length; i++)
			{
				names[i] = modAssets[i].Name;
			}

			return names;
		}

		public string[] FindAllRelativeNames()
		{
			string[] paths = new string[modAssets.Length];

			for (int i = 0; i < paths.Length; i++)
			{
				paths[i] = modAssets[i].RelativeName;
			}

			return paths;
		}

		public IModAsset[] FindAll()
		{
			return modAssets;
		}

		public IModAsset[] FindAllWithName(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				throw new ArgumentException("Value cannot be null or empty", "name");
			}

			// Only the query is lowercased, and the comparison below is case-sensitive, so a
			// stored name containing capitals never matches.
			name = name.ToLower();

			List<ModAsset> assetList = new List<ModAsset>();

			foreach (ModAsset asset in modAssets)
			{
				if (string.Compare(asset.Name, name) == 0)
				{
					assetList.Add(asset);
				}
			}

			return assetList.ToArray();
		}

		public IModAsset[] FindAllWithExtension(string extension)
		{
			if (string.IsNullOrEmpty(extension))
			{
				throw new ArgumentException("Value cannot be null or empty", "extension");
			}

			// Expects the form ".png". The match below ignores case, so ".PNG" finds the same
			// assets.
			if (extension[0] != '.')
			{
				throw new ArgumentException("Value must be a valid extension including '.' at begining", "extension");
			}

			List<ModAsset> assetList = new List<ModAsset>();

			foreach (ModAsset asset in modAssets)
			{
				if (string.Compare(asset.Extension, extension, true) == 0)
				{
					assetList.Add(asset);
				}
			}

			return assetList.ToArray();
		}

		public IModAsset[] FindAllInFolder(string path)
		{
			if (string.IsNullOrEmpty(path))
			{
				return FindAll();
			}

			path = path.ToLower();

			List<ModAsset> assetList = new List<ModAsset>();

			foreach (ModAsset asset in modAssets)
			{
				// The full path is tried first and the relative path only if that fails, so an
				// asset that matches both is added once.
				if (IsAssetInFolder(asset.FullName, path))
				{
					assetList.Add(asset);
				}
				else if (IsAssetInFolder(asset.RelativeName, path))
				{
					assetList.Add(asset);
				}
			}

			return assetList.ToArray();
		}

		public IModAsset[] FindAllInFolderWithExtension(string path, string extension)
		{
			// The extension is validated even when path is empty; in that case FindAllInFolder
			// returns every asset.
			if (string.IsNullOrEmpty(extension))
			{
				throw new ArgumentException("Value cannot be null or empty", "extension");
			}

			if (extension[0] != '.')
			{
				throw new ArgumentException("Value must be a valid extension including '.' at begining", "extension");
			}

			List<ModAsset> assetList = new List<ModAsset>();

			foreach (ModAsset asset in FindAllInFolder(path))
			{
				if (string.Compare(asset.Extension, extension, true) == 0)
				{
					assetList.Add(asset);
				}
			}

			return assetList.ToArray();
		}

		public IModAsset Find(string nameOrPath)
		{
			if (string.IsNullOrEmpty(nameOrPath))
			{
				throw new ArgumentException("Value cannot be null or empty", "nameOrPath");
			}

			// Lowercases the query and splits it: "Textures/Wood.PNG" gives the stem
			// "textures/wood" and the extension ".png". For "wood" the extension is empty and the
			// stem stays "wood".
			nameOrPath = nameOrPath.ToLower();

			string extension = Path.GetExtension(nameOrPath);

			nameOrPath = Path.ChangeExtension(nameOrPath, null);

			// Assets are tested in index order, and the first one passing any check is returned,
			// so with repeated names the lowest ID wins.
			foreach (ModAsset asset in modAssets)
			{
				if (string.Compare(asset.FullName, nameOrPath + extension) == 0)
				{
					return asset;
				}

				// A relative-path or bare-name match counts when the query had no extension or its
				// extension equals the asset's exactly. This comparison is case-sensitive, unlike
				// the one in FindAllWithExtension.
				if (string.Compare(asset.RelativeName, nameOrPath) == 0)
				{
					if (string.IsNullOrEmpty(extension))
					{
						return asset;
					}
					else if (string.Compare(asset.Extension, extension) == 0)
					{
						return asset;
					}
				}

				if (string.Compare(asset.Name, nameOrPath) == 0)
				{
					if (string.IsNullOrEmpty(extension))
					{
						return asset;
					}
					else if (string.Compare(asset.Extension, extension) == 0)
					{
						return asset;
					}
				}
			}

			return null;
		}

		public IModAsset Find(int assetID)
		{
			// IDs are array indices, so any value outside 0 to AssetCount - 1 yields null instead
			// of throwing.
			if (assetID < 0 || assetID >= modAssets.Length)
			{
				return null;
			}

			return modAssets[assetID];
		}

		/// <summary>
		/// Like every name-based overload below, this throws ArgumentException for a null or empty
		/// name (through Find) and returns null when no asset matches.
		/// </summary>
		public UnityEngine.Object Load(string nameOrPath)
		{
			IModAsset modAsset = Find(nameOrPath);

			if (modAsset == null)
			{
				return null;
			}

			return modAsset.Load(true);
		}

		public UnityEngine.Object Load(int assetID)
		{
			IModAsset modAsset = Find(assetID);

			if (modAsset == null)
			{
				return null;
			}

			return modAsset.Load(true);
		}

		public T Load<T>(string nameOrPath) where T : UnityEngine.Object
		{
			IModAsset modAsset = Find(nameOrPath);

			if (modAsset == null)
			{
				return null;
			}

			return modAsset.Load<T>(true);
		}

		public T Load<T>(int assetID) where T : UnityEngine.Object
		{
			IModAsset modAsset = Find(assetID);

			if (modAsset == null)
			{
				return null;
			}

			return modAsset.Load<T>(true);
		}

		/// <summary>
		/// On a miss the callback runs immediately with null, before this method returns.
		/// </summary>
		public void LoadAsync(string nameOrPath, Action<UnityEngine.Object> callback)
		{
			IModAsset modAsset = Find(nameOrPath);

			if (modAsset == null)
			{
				callback(null);
			}
			else
			{
				modAsset.LoadAsync(callback, true);
			}
		}

		public void LoadAsync(int assetID, Action<UnityEngine.Object> callback)
		{
			IModAsset modAsset = Find(assetID);

			if (modAsset == null)
			{
				callback(null);
			}
			else
			{
				modAsset.LoadAsync(callback, true);
			}
		}

		public void LoadAsync<T>(string nameOrPath, Action<T> callback) where T : UnityEngine.Object
		{
			IModAsset modAsset = Find(nameOrPath);

			if (modAsset == null)
			{
				callback(null);
			}
			else
			{
				modAsset.LoadAsync<T>(callback, true);
			}
		}

		public void LoadAsync<T>(int assetID, Action<T> callback) where T : UnityEngine.Object
		{
			IModAsset modAsset = Find(assetID);

			if (modAsset == null)
			{
				callback(null);
			}
			else
			{
				modAsset.LoadAsync<T>(callback, true);
			}
		}

		public UnityEngine.Object Instantiate(string nameOrPath)
		{
			IModAsset modAsset = Find(nameOrPath);

			if (modAsset == null)
			{
				return null;
			}

			return modAsset.Instantiate();
		}

		public UnityEngine.Object Instantiate(string nameOrPath, Vector3 position, Quaternion rotation)
		{
			IModAsset modAsset = Find(nameOrPath);

			if (modAsset == null)
			{
				return null;
			}

			return modAsset.Instantiate(position, rotation);
		}

		public UnityEngine.Object Instantiate(int assetID)
		{
			IModAsset modAsset = Find(assetID);

			if (modAsset == null)
			{
				return null;
			}

			return modAsset.Instantiate();
		}

		public UnityEngine.Object Instantiate(int assetID, Vector3 position, Quaternion rotation)
		{
			IModAsset modAsset = Find(assetID);

			if (modAsset == null)
			{
				return null;
			}

			return modAsset.Instantiate(position, rotation);
		}

		public T Instantiate<T>(string nameOrPath) where T : UnityEngine.Object
		{
			IModAsset modAsset = Find(nameOrPath);

			if (modAsset == null)
			{
				return null;
			}

			return modAsset.Instantiate<T>();
		}

		public T Instantiate<T>(string nameOrPath, Vector3 position, Quaternion rotation) where T : UnityEngine.Object
		{
			IModAsset modAsset = Find(nameOrPath);

			if (modAsset == null)
			{
				return null;
			}

			return modAsset.Instantiate<T>(position, rotation);
		}

		public T Instantiate<T>(int assetID) where T : UnityEngine.Object
		{
			IModAsset modAsset = Find(assetID);

			if (modAsset == null)
			{
				return null;
			}

			return modAsset.Instantiate<T>();
		}

		public T Instantiate<T>(int assetID, Vector3 position, Quaternion rotation) where T : UnityEngine.Object
		{
			IModAsset modAsset = Find(assetID);

			if (modAsset == null)
			{
				return null;
			}

			return modAsset.Instantiate<T>(position, rotation);
		}

		/// <summary>
		/// Drops one trailing '/' from the folder and requires the asset path to start with it and
		/// be at least two characters longer. It then keeps folder length + 1 characters and checks
		/// that the last one is '/'. For folder "textures/", the path "textures/wood" is cut to
		/// "textures/" and matches, while "texturesx/a" is cut to "texturesx" and fails. Nested
		/// paths such as "textures/sub/a" also match. An empty folderPath throws on the index.
		/// </summary>
		public bool IsAssetInFolder(string assetPath, string folderPath)
		{
			string relPath = assetPath;

			if (folderPath[folderPath.Length - 1] == '/')
			{
				folderPath = folderPath.Remove(folderPath.Length - 1);
			}

			if (relPath.IndexOf(folderPath) == 0 && relPath.Length > folderPath.Length + 1)
			{
				relPath = relPath.Remove(folderPath.Length + 1);

				if (!string.IsNullOrEmpty(relPath) && relPath[relPath.Length - 1] == '/')
				{
					return true;
				}
			}

			return false;
		}
		#endregion

		#region Support

		private void ValidateSecurity()
		{
			if (!CanLoadAssets)
			{
				throw new Exceptions.ModSecurityException("The caller does not have the required priveleges to issue asset load requests");
			}
		}

		private void ValidateBundle()
		{
			if (bundle == null)
			{
				throw new InvalidOperationException("Load requests cannot be issued until the host has successfully initialized");
			}
		}
		#endregion
	}

	/// <summary>
	/// Lists every ModObjectIdentity announced through the static events while it is subscribed,
	/// whatever its source, and drops each one announced as destroyed.
	/// </summary>
	internal sealed class AssetTracker
	{
		private readonly List<Shared.ModObjectIdentity> trackedObjects = new List<Shared.ModObjectIdentity>();

		#region Main

		public AssetTracker()
		{
			Shared.ModObjectIdentity.OnModObjectCreated += OnModObjectCreated;

			Shared.ModObjectIdentity.OnModObjectDestroyed += OnModObjectDestroyed;
		}

		public void UnloadTracker()
		{
			// Unsubscribing first stops destruction notifications caused by the clear from
			// changing trackedObjects while it is being enumerated.
			Shared.ModObjectIdentity.OnModObjectCreated -= OnModObjectCreated;

			Shared.ModObjectIdentity.OnModObjectDestroyed -= OnModObjectDestroyed;

			ClearOutstanding();
		}

		public void OnModObjectCreated(Shared.ModObjectIdentity identity)
		{
			if (!trackedObjects.Contains(identity))
			{
				trackedObjects.Add(identity);
			}
		}

		public void OnModObjectDestroyed(Shared.ModObjectIdentity identity)
		{
			if (trackedObjects.Contains(identity))
			{
				trackedObjects.Remove(identity);
			}
		}

		public void ClearOutstanding()
		{
			foreach (Shared.ModObjectIdentity id in trackedObjects)
			{
				// Entries that compare equal to null are skipped. For the rest, the whole
				// GameObject behind the identity is destroyed.
				if (id != null)
				{
					GameObject.Destroy(id.gameObject);
				}
			}

			trackedObjects.Clear();
		}

		#endregion
	}
}
