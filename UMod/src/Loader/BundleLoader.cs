/*
 * A component that unpacks an AssetBundle from an in-memory byte array in a coroutine and exposes
 * the request's progress while it runs. When the request ends, it raises OnLoadEnd with Loaded or
 * NotLoaded depending on whether a bundle came back. Bundle and the status field hold the latest
 * load's result, so a second load on the same component replaces them.
 */
using System;
using System.Collections;
using UMod.Shared;
using UnityEngine;

namespace UMod.Loader
{
	internal sealed class BundleLoader : MonoBehaviour
	{
		private BundleStatus status = BundleStatus.NotLoaded;
		private AssetBundleCreateRequest request;

		public AssetBundle Bundle { get; private set; }
		public event Action<BundleStatus> OnLoadEnd;

		public float LoadingProgress
		{
			get
			{
				// Reports 0 before any load has started.
				if (request == null)
				{
					return 0;
				}

				return request.progress;
			}
		}

		public bool IsLoaded
		{
			get { return status == BundleStatus.Loaded; }
		}

		public void UnloadBundle()
		{
			if (Bundle != null)
			{
				// Unload(true) also destroys objects already loaded from the bundle.
				Bundle.Unload(true);
			}
		}

		public void DisplayContents()
		{
			if(Bundle == null)
			{
				return;
			}

			Log.Message(this, "Bundle contents");

			foreach(var assetName in Bundle.GetAllAssetNames())
			{
				Log.Message(this, assetName);
			}

			foreach (var assetName in Bundle.GetAllScenePaths())
			{
				Log.Message(this, assetName);
			}
		}

		public void LoadBundleFromBytes(byte[] bytes)
		{
			StartCoroutine(LoadBundleFromBytesRoutine(bytes));
		}

		private IEnumerator LoadBundleFromBytesRoutine(byte[] bytes)
		{
			request = AssetBundle.CreateFromMemory(bytes);
			// Yielding the create request resumes the coroutine once Unity finishes unpacking.
			yield return request;

			Bundle = request.assetBundle;

			if (Bundle == null)
			{
				Log.Error(this, "Failed to unpack the asset bundle");
				LoadFailure();
				yield break;
			}

			LoadSuccess();
		}

		private void LoadFailure()
		{
			status = BundleStatus.NotLoaded;
			ModEvent.Invoke<BundleStatus>(OnLoadEnd, status);
		}

		private void LoadSuccess()
		{
			status = BundleStatus.Loaded;
			ModEvent.Invoke<BundleStatus>(OnLoadEnd, status);
		}
	}
}
