/*
 * Downloads the mod's data file and deserializes it into a ModResources holding raw bundle bytes.
 * It then unpacks the core asset bundle and, when the metadata marks scene content, the scene
 * bundle, using one shared BundleLoader. Progress from the download and from each unpack is
 * forwarded as ModLoadProgressArgs tagged with the current stage held in status. Each early exit
 * raises OnLoadEnd with an error; success raises NoError after status becomes LoadingComplete.
 */
using System;
using System.Collections;
using System.IO;
using UMod.Assets;
using UMod.Download;
using UMod.Shared;
using UnityEngine;

namespace UMod.Loader
{
	internal sealed class ModResourcesLoader
	{
		public ModResources ModResources { get { return modResources; } }

		public event Action<ModLoadError> OnLoadEnd;
		public event Action<ModLoadProgressArgs> OnLoadProgress;

		private ModResources modResources = new ModResources();

		private BundleLoader sharedLoader;

		private ModLoadStatus status;

		public ModResourcesLoader(BundleLoader sharedLoader)
		{
			this.sharedLoader = sharedLoader;
		}

		public IEnumerator Load(ModInfo modInfo, ModPath path, DownloadManager manager)
		{
			Log.Message(this, "Begin downloading mod resources");
			// TriggerProgressUpdate reads status, so setting it before subscribing tags the
			// download's progress as downloading.
			status = ModLoadStatus.DownloadingInProgress;

			manager.OnDownloadProgress += TriggerProgressUpdate;

			// Wait for the manager
			yield return ModRoutine.startCoroutine(manager.WaitForDownload(path.ModDataUri));
			// Detaching after the wait keeps later downloads on the same manager from reporting
			// through this loader.
			manager.OnDownloadProgress -= TriggerProgressUpdate;

			if (manager.Result == null)
			{
				ModEvent.Invoke<ModLoadError>(OnLoadEnd, ModStatus.GetDownloadError(manager.ResultCode));
				yield break;
			}

			// From here on, progress comes from bundle unpacking rather than downloading.
			status = ModLoadStatus.LoadingInProgress;

			////////////////////////////////////////////////////
			// Handle loading the primary resource information
			////////////////////////////////////////////////////

			modResources = LoadResourceFile(manager.Result);

			// Require mod core assets
			yield return ModRoutine.startCoroutine(LoadBundle(sharedLoader, modResources.ModAssetsBytes));

			// Without the core bundle the data is not a usable mod.
			if (!sharedLoader.IsLoaded)
			{
				ModEvent.Invoke<ModLoadError>(OnLoadEnd, ModLoadError.InvalidMod);
				yield break;
			}

			modResources.Assets = sharedLoader.Bundle;
			Log.Message(this, "Successfully loaded core mod bundle");

			// Only a mask with the Scenes flag set leads to the second bundle.
			if ((modInfo.GetModContentMask() & ModContent.Scenes) != 0)
			{
				Log.Message(this, "The mod contains scene data, additional loading is required");

				// Optionally require scene assets
				yield return ModRoutine.startCoroutine(LoadBundle(sharedLoader, modResources.ModScenesBytes));

				// The loader is shared, so IsLoaded and Bundle now describe the scene bundle; the
				// core bundle was already saved in Assets.
				if (!sharedLoader.IsLoaded)
				{
					ModEvent.Invoke<ModLoadError>(OnLoadEnd, ModLoadError.MissingResources);
					yield break;
				}

				modResources.Scenes = sharedLoader.Bundle;
				modResources.UnloadUnusedData();

				Log.Message(this, "Successfully loaded resource mod bundle");
			}

			status = ModLoadStatus.LoadingComplete;
			ModEvent.Invoke<ModLoadError>(OnLoadEnd, ModLoadError.NoError);
		}

		private ModResources LoadResourceFile(byte[] rawBytes)
		{
			var res = new ModResources();

			using (var reader = new BinaryReader(new MemoryStream(rawBytes)))
			{
				res.Deserialize(reader);
			}

			Log.Message(this, "Successfully loaded mod resource file");
			return res;
		}

		/// <summary>
		/// Load any bundles with this utility method
		/// </summary>
		private IEnumerator LoadBundle(BundleLoader loader, byte[] rawBytes)
		{
			// canExit flips when the loader raises OnLoadEnd, which ends the polling loop below.
			var canExit = false;
			var bundleStatus = BundleStatus.NotLoaded;

			loader.LoadBundleFromBytes(rawBytes);

			loader.OnLoadEnd += (BundleStatus result) =>
			{
				canExit = true;
				bundleStatus = result;
			};

			while (!canExit)
			{
				// Speed is null while unpacking because no bytes are being downloaded.
				TriggerProgressUpdate(loader.LoadingProgress, null);

				yield return null;
			}

			// The outcome reaches the caller through the loader's IsLoaded, which the caller
			// checks after this coroutine finishes.
			if (loader.IsLoaded)
			{
				Log.Message(this, "Successfully loaded mod bundle");
			}
		}

		private void TriggerProgressUpdate(float progress, DownloadSpeed speed)
		{
			var args = new ModLoadProgressArgs(status, progress, speed);
			ModEvent.Invoke<ModLoadProgressArgs>(OnLoadProgress, args);
		}
	}
}
