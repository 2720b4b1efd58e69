using System;
using UMod.Assets;
using UMod.Interface;
using UMod.Shared;
using UnityEngine;

namespace UMod
{
    public static class ModAssets
    {
        /// <summary>
        /// Returns whether or not an asset with the name provided exists.
        /// </summary>
        /// <param name="name">The asset's name</param>
        public static bool HasAsset(string name)
        {
            return GetBestFittingHost(name) != null;
        }

        /// <summary>
        /// Loads an asset with the specified name.
        /// </summary>
        /// <param name="name">The asset's name</param>
        /// <returns>The resulting asset instance</returns>
        /// <remarks>For loading assets asynchronously, use ModAssets.LoadAsync</remarks>
        public static UnityEngine.Object Load(string name)
        {
            ModHost host = GetBestFittingHost(name);
            if (host != null)
            {
                return host.Assets.Load(name);
            }

            return null;
        }

        /// <summary>
        /// Loads an asset with the specified name and generic type.
        /// </summary>
        /// <param name="name">The asset's name</param>
        /// <returns>The resulting asset instance</returns>
        /// <remarks>For loading assets asynchronously, use ModAssets.LoadAsync</remarks>
        public static T Load<T>(string name)
            where T : UnityEngine.Object
        {
            ModHost host = GetBestFittingHost(name);
            if (host != null)
            {
                return host.Assets.Load<T>(name);
            }

            return default(T);
        }

        /// <summary>
        /// Loads an asset with the specified name asynchronously.
        /// </summary>
        /// <param name="name">The asset's name</param>
        /// <param name="callback">Callback raised when the load operation finishes, where the parameter is the new asset instance</param>
        public static void LoadAsync(string name, Action<UnityEngine.Object> callback)
        {
            ModHost host = GetBestFittingHost(name);
            if (host != null)
            {
                host.Assets.LoadAsync(name, callback);
            }
            else
            {
                // With no matching host, the callback runs at once with null, before this method
                // returns.
                callback.Invoke(null);
            }
        }

        /// <summary>
        /// Loads an asset with the specified name and generic type asynchronously.
        /// </summary>
        /// <param name="name">The asset's name</param>
        /// <param name="callback">Callback raised when the load operation finishes, where the parameter is the new asset instance</param>
        public static void LoadAsync<T>(string name, Action<T> callback)
            where T : UnityEngine.Object
        {
            ModHost host = GetBestFittingHost(name);
            if (host != null)
            {
                host.Assets.LoadAsync<T>(name, callback);
            }
            else
            {
                // Same as above: the callback runs at once with a null asset.
                callback.Invoke(null);
            }
        }

        /// <summary>
        /// Hosts are checked in AllModHosts order and the first one that has the name wins. When
        /// two mods share an asset name, the later one is never found by these methods.
        /// </summary>
        private static ModHost GetBestFittingHost(string name)
        {
            ModHost[] hosts = ModHost.AllModHosts;
            foreach (ModHost host in hosts)
            {
                if (host.Assets.Exists(name))
                {
                    return host;
                }
            }

            return null;
        }
    }
}
