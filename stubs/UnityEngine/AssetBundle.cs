// Stand-in for the game engine's asset bundles; not the engine. A bundle here is a zip archive: its entry
// names, lowercased, are the asset names, and entries ending in .unity are its scene paths.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	/// <summary>
	/// A request that is done from the frame after it was made.
	/// </summary>
	public class AsyncOperation
	{
		private readonly int readyFrame = EngineLoop.Frame + 1;

		public bool isDone
		{
			get { return EngineLoop.Frame >= readyFrame; }
		}

		public float progress
		{
			get { return isDone ? 1f : 0f; }
		}
	}

	public sealed class AssetBundleCreateRequest : AsyncOperation
	{
		private readonly AssetBundle bundle;

		internal AssetBundleCreateRequest(AssetBundle bundle)
		{
			this.bundle = bundle;
		}

		public AssetBundle assetBundle
		{
			get { return isDone ? bundle : null; }
		}
	}

	public sealed class AssetBundleRequest : AsyncOperation
	{
		private readonly Object loaded;

		internal AssetBundleRequest(Object loaded)
		{
			this.loaded = loaded;
		}

		public Object asset
		{
			get { return isDone ? loaded : null; }
		}
	}

	public sealed class AssetBundle : Object
	{
		private readonly Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>();
		private readonly List<Object> loadedObjects = new List<Object>();

		// Bytes that are not a zip archive give a request that completes with no bundle
		public static AssetBundleCreateRequest CreateFromMemory(byte[] binary)
		{
			AssetBundle bundle = null;
			if (binary != null)
			{
				try
				{
					using (ZipArchive archive = new ZipArchive(new MemoryStream(binary), ZipArchiveMode.Read))
					{
						bundle = new AssetBundle();
						foreach (ZipArchiveEntry entry in archive.Entries)
						{
							if (entry.FullName.EndsWith("/"))
								continue;
							using (Stream stream = entry.Open())
							using (MemoryStream content = new MemoryStream())
							{
								stream.CopyTo(content);
								bundle.entries[entry.FullName.ToLowerInvariant()] = content.ToArray();
							}
						}
					}
				}
				catch (InvalidDataException)
				{
					bundle = null;
				}
			}
			return new AssetBundleCreateRequest(bundle);
		}

		public string[] GetAllAssetNames()
		{
			List<string> names = new List<string>();
			foreach (string entry in entries.Keys)
				if (!entry.EndsWith(".unity"))
					names.Add(entry);
			return names.ToArray();
		}

		public string[] GetAllScenePaths()
		{
			List<string> paths = new List<string>();
			foreach (string entry in entries.Keys)
				if (entry.EndsWith(".unity"))
					paths.Add(entry);
			return paths.ToArray();
		}

		// Gives a TextAsset named after the entry's file name, holding the entry's bytes
		public Object LoadAsset(string name)
		{
			byte[] data;
			if (!entries.TryGetValue(name.ToLowerInvariant(), out data))
				return null;
			TextAsset asset = new TextAsset(Path.GetFileNameWithoutExtension(name), data);
			loadedObjects.Add(asset);
			return asset;
		}

		public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
		{
			return new AssetBundleRequest(LoadAsset(name) as T);
		}

		// The bundle is gone at once; with true, the objects loaded from it go too
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
				foreach (Object loaded in loadedObjects)
					loaded.MarkDestroyed();
			entries.Clear();
			MarkDestroyed();
		}
	}
}
