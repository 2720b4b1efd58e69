/*
 * Downloads the mod's metadata file through the shared download manager and deserializes it into a
 * ModInfo. It then checks that the mod was built with a compatible core version and with the
 * running Unity version. Every outcome is reported through one OnLoadEnd event carrying an error
 * code, with NoError on success.
 */
using System;
using System.Collections;
using System.IO;
using UMod.Download;
using UMod.Shared;
using UnityEngine;

namespace UMod.Loader
{
	internal sealed class ModInfoLoader
	{
		public event Action<ModLoadError> OnLoadEnd;
		public ModInfo ModInfo { get { return modInfo; } }

		private ModInfo modInfo = new ModInfo();

		public IEnumerator Load(ModPath path, DownloadManager manager)
		{
			Log.Message(this, "Begin downloading mod file");

			// Wait for the manager
			yield return ModRoutine.startCoroutine(manager.WaitForDownload(path.ModUri));

			// A null result marks any failed download; its status code is mapped to a load error.
			if (manager.Result == null)
			{
				ModEvent.Invoke<ModLoadError>(OnLoadEnd, ModStatus.GetDownloadError(manager.ResultCode));
				yield break;
			}

			// Read and load the data
			using (var reader = new BinaryReader(new MemoryStream(manager.Result)))
			{
				modInfo.Deserialize(reader);
			}

			// Validate the metadata
			if (!ValidateModVersion(modInfo))
			{
				ModEvent.Invoke<ModLoadError>(OnLoadEnd, ModLoadError.UModVersionIncompatibility);
				yield break;
			}

			if (!ValidateUnityVersion(modInfo))
			{
				ModEvent.Invoke<ModLoadError>(OnLoadEnd, ModLoadError.UnityVersionIncompatibility);
				yield break;
			}

			Log.Message(this, "Successfully loaded mod file");
			ModEvent.Invoke<ModLoadError>(OnLoadEnd, ModLoadError.NoError);
		}

		#region Runtime Metadata validation

		private bool ValidateModVersion(IModInfo modInfo)
		{
			if (!ModVersion<UModVersion>.IsSameVersionOrLower(modInfo.ModCoreVersion))
			{
				return false;
			}

			return true;
		}

		private bool ValidateUnityVersion(IModInfo modInfo)
		{
			// This is an exact string match, so a mod built with any other Unity version string is
			// rejected.
			if (modInfo.ModUnityVersion != Application.unityVersion)
			{
				return false;
			}

			return true;
		}

		#endregion
	}
}
