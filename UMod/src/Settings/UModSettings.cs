using System;
using System.Collections.Generic;
using UMod.Scripting.Security;
using UMod.Shared;

namespace UMod.Settings
{
    /// <summary>
    /// The host settings of the mod runtime, with defaults that let a mod load and run
    /// </summary>
    [Serializable]
    public sealed class UModSettings : ModSettings<UModSettings>
    {
        /// <summary>
        /// The command line token that names a mod, %PATH% standing for the mod's path
        /// </summary>
        public string commandLineToken = "-mod %PATH%";

        public bool allowSceneChanges = true;

        public bool allowLoadAssets = true;

        public SecuritySettings security = new SecuritySettings();

        public ScriptSettings script = new ScriptSettings();

        public AssetSettings assets = new AssetSettings();
    }

    [Serializable]
    public sealed class SecuritySettings
    {
        public bool performSecurityChecks = true;

        /// <summary>
        /// Every mod assembly must pass each restriction; mods may not reach the hard drive
        /// </summary>
        public List<Restriction> restrictions = new List<Restriction> { new NamespaceRestriction("System.IO") };
    }

    [Serializable]
    public sealed class ScriptSettings
    {
        public bool allowCustomModBehaviours = true;

        public bool allowAccessGameClasses = true;

        public bool allowAccessGameFields = true;

        public bool allowAccessGameProperties = true;

        public bool allowAcccessGameMethods = true;
    }

    [Serializable]
    public sealed class AssetSettings
    {
        public bool allowAssetSharing = true;

        /// <summary>
        /// The game's assets that mods may use by name
        /// </summary>
        public List<UnityEngine.Object> sharedAssets = new List<UnityEngine.Object>();

        public T FindSharedAsset<T>(string name) where T : UnityEngine.Object
        {
            foreach (UnityEngine.Object asset in sharedAssets)
            {
                if (asset is T && asset.name == name)
                {
                    return (T)asset;
                }
            }

            return null;
        }
    }
}
