/*
 * Links shared GameObject and Material assets to CommonNode instances as they are created. While
 * the handler exists, it listens to both static onNodeCreated events. If asset sharing is enabled
 * in the active settings, it looks up the requested name and passes any asset it finds to the
 * node.
 */
using System;
using UMod.Interface;
using UMod.Settings;
using UnityEngine;
using Log = UMod.Shared.Log;

namespace UMod.Assets
{
	internal sealed class SharedAssetHandler : IDisposable
	{
		public SharedAssetHandler()
		{
			CommonNode<GameObject>.onNodeCreated += OnSharedAssetRequest<GameObject>;

			CommonNode<Material>.onNodeCreated += OnSharedAssetRequest<Material>;
		}

		public void Dispose()
		{
			CommonNode<GameObject>.onNodeCreated -= OnSharedAssetRequest<GameObject>;

			CommonNode<Material>.onNodeCreated -= OnSharedAssetRequest<Material>;
		}

		private void OnSharedAssetRequest<T>(CommonNode<T> node, string assetName) where T : UnityEngine.Object
		{
			if (IsAssetSharingEnabled())
			{
				T sharedAsset = UModSettings.Active.assets.FindSharedAsset<T>(assetName);

				if (sharedAsset != null)
				{
					node.OnLinkAsset(sharedAsset);
				}
			}
		}

		private bool IsAssetSharingEnabled()
		{
			if (UModSettings.Active.assets.allowAssetSharing)
			{
				return true;
			}

			// While sharing is off, this warning is logged on every node request.
			Log.Warning(this, "Asset sharing is not enabled");

			return false;
		}
	}
}
