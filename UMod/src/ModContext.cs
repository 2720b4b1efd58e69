/*
 * Holds the per-mod state for one ModHost and mod path: identity, info and resources, plus
 * handlers for assets, shared assets, scripts and security. The constructor creates the
 * shared-asset, script and security handlers at once. Identity, info and resources are filled in
 * afterwards through internal setters. InitializeAssets builds the asset handler from those
 * resources, so Resources must be set before it runs. Dispose releases the two asset handlers.
 */
using System;
using UMod.Assets;
using UMod.Interface;
using UMod.Scripting;
using UMod.Scripting.Security;
using UMod.Shared;

namespace UMod
{
    internal sealed class ModContext : IDisposable
    {
        /// <summary>
        /// Owner returns this as a ModHost, and Host returns the same object as an IModHost.
        /// </summary>
        private ModHost owner = null;
        private ModPath path = null;
        private ModIdentity identity = null;
        private ModInfo info = null;
        private ModResources resources = null;
        /// <summary>
        /// Stays null until InitializeAssets runs, so Assets returns null before that call.
        /// </summary>
        private AssetHandler assets = null;
        private SharedAssetHandler sharedAssets = null;
        private ModScriptHandler scripts = null;
        private SecurityHandler security = null;

        public ModHost Owner
        {
            get
            {
                return owner;
            }
        }

        public ModPath Path
        {
            get
            {
                return path;
            }
        }

        public ModIdentity Identity
        {
            get
            {
                return identity;
            }
            internal set
            {
                identity = value;
            }
        }

        public ModInfo Info
        {
            get
            {
                return info;
            }
            internal set
            {
                info = value;
            }
        }

        public ModResources Resources
        {
            get
            {
                return resources;
            }
            internal set
            {
                resources = value;
            }
        }

        public IModHost Host
        {
            get
            {
                return owner;
            }
        }

        public IModAssets Assets
        {
            get
            {
                return assets;
            }
        }

        public IModScripts Scripts
        {
            get
            {
                return scripts;
            }
        }

        public IModSecurity Security
        {
            get
            {
                return security;
            }
        }

        public ModContext(ModHost host, ModPath path)
        {
            owner = host;
            this.path = path;

            sharedAssets = new SharedAssetHandler();
            scripts = new ModScriptHandler();
            security = new SecurityHandler();
        }

        public void InitializeAssets()
        {
            // Reads resources directly, so with Resources still null this throws a
            // NullReferenceException.
            assets = new AssetHandler(resources.Assets, resources.RelativePath);
        }

        public void Dispose()
        {
            // The null checks let Dispose run before InitializeAssets has created the asset
            // handler.
            if (assets != null)
            {
                assets.Dispose();
            }
            if (sharedAssets != null)
            {
                sharedAssets.Dispose();
            }
        }
    }
}
