/*
 * A component that drives a full mod load in two stages, metadata first and then resources, both
 * using one DownloadManager. Each stage reports its error through a lambda that writes a shared
 * local variable. After each stage the result is copied out and the error checked; the first
 * failure ends the coroutine through OnModLoadEnd, and otherwise NoError is raised at the end.
 * Resource progress updates set the progress and speed properties and raise OnModLoadProgress as
 * either downloading or loading.
 */
using System;
using System.Collections;
using UMod.Assets;
using UMod.Download;
using UMod.Shared;
using UnityEngine;

namespace UMod.Loader
{
	internal sealed class ModLoader : MonoBehaviour
	{
		private ModInfoLoader infoLoader;
		private ModResourcesLoader resourcesLoader;

		private ModInfo modInfo;
		private ModResources modResources;

		public event Action<ModLoadError> OnModLoadEnd;
		public event Action<ModLoadStatus> OnModLoadProgress;

		public ModInfo ModInfo { get { return modInfo; } }
		public ModResources ModResources { get { return modResources; } }

		public DownloadSpeed CurrentLoadingSpeed { get; private set; } = DownloadSpeed.zero;

		public float CurrentLoadingProgress { get; private set; }

		private void Awake()
		{
			// The BundleLoader sits on this same GameObject, so its unpacking coroutines run on
			// this object.
			var loader = gameObject.AddComponent<BundleLoader>();
			infoLoader = new ModInfoLoader();
			resourcesLoader = new ModResourcesLoader(loader);
		}

		public IEnumerator Load(ModPath path)
		{
			var manager = new DownloadManager();
			var error = ModLoadError.NoError;

			// The lambda captures error, so after the stage's coroutine finishes the local holds
			// the status that stage raised.
			infoLoader.OnLoadEnd += (ModLoadError status) => { error = status; };

			yield return StartCoroutine(infoLoader.Load(path, manager));
			// Copied before the error check, so ModInfo is set even when validation fails.
			modInfo = infoLoader.ModInfo;

			if (error != ModLoadError.NoError)
			{
				ModEvent.Invoke<ModLoadError>(OnModLoadEnd, error);
				yield break;
			}

			resourcesLoader.OnLoadEnd += (ModLoadError status) => { error = status; };
			resourcesLoader.OnLoadProgress += (ModLoadProgressArgs args) =>
			{
				CurrentLoadingProgress = args.Progress;
				CurrentLoadingSpeed = args.Speed;

				if (args.IsDownloading)
				{
					ModEvent.Invoke<ModLoadStatus>(OnModLoadProgress, ModLoadStatus.DownloadingInProgress);
				}
				else
				{
					ModEvent.Invoke<ModLoadStatus>(OnModLoadProgress, ModLoadStatus.LoadingInProgress);
				}
			};

			yield return StartCoroutine(resourcesLoader.Load(modInfo, path, manager));
			modResources = resourcesLoader.ModResources;

			if (error != ModLoadError.NoError)
			{
				ModEvent.Invoke<ModLoadError>(OnModLoadEnd, error);
				yield break;
			}

			ModEvent.Invoke<ModLoadError>(OnModLoadEnd, ModLoadError.NoError);
		}

		public static ModLoader CreateLoader(GameObject parent, string name)
		{
			// Each loader gets its own named child of parent.
			var child = new GameObject(name);
			child.transform.SetParent(parent.transform);

			return child.AddComponent<ModLoader>();
		}
	}
}
