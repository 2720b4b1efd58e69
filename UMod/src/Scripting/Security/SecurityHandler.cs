using UMod.Shared;
using UMod.Interface;
using UMod.Settings;
using UMod.Assets;

using UnityEngine;

using Mono.Cecil;

namespace UMod.Scripting.Security
{
    /// <summary>
    /// Implements the basic security interface for a context
    /// Standard verification will be perfomed a ModContext is constructed
    /// </summary>
    internal sealed class SecurityHandler : IModSecurity
    {
        /// <summary>
        /// Gets whether custom mods can define MonoBehaviour's for content
        /// </summary>
        public bool CanExecuteMonoBehaviours
        {
            get
            {
                // Each getter reads the active settings on every call, so a settings change
                // applies without recreating the handler.
                return ModSettings<UModSettings>.Active.script.allowCustomModBehaviours;
            }
        }

        /// <summary>
        /// Gets whether mods can access local computer storage
        /// </summary>
        public bool CanAccessHardDrive
        {
            get
            {
                // This is fixed to false and no setting can change it.
                return false;
            }
        }

        /// <summary>
        /// Gets whether mods can access script code via magical strings
        /// </summary>
        public bool CanAccessScripts
        {
            get
            {
                // This is separate from the per-member flags below and is not combined with them
                // here.
                return ModSettings<UModSettings>.Active.script.allowAccessGameClasses;
            }
        }

        /// <summary>
        /// Gets whether mods can access script code fields via magical strings
        /// </summary>
        public bool CanAccessScriptFields
        {
            get
            {
                return ModSettings<UModSettings>.Active.script.allowAccessGameFields;
            }
        }

        /// <summary>
        /// Gets whether mods can access script code properties via magical strings
        /// </summary>
        public bool CanAccessScriptProperties
        {
            get
            {
                return ModSettings<UModSettings>.Active.script.allowAccessGameProperties;
            }
        }

        /// <summary>
        /// Gets whether mods can access script instance methods via magical strings
        /// </summary>
        public bool CanAccessScriptMethods
        {
            get
            {
                return ModSettings<UModSettings>.Active.script.allowAcccessGameMethods;
            }
        }

        /// <summary>
        /// Gets whether mods can perform a secure asset bundle load operations
        /// This applies to Unity asset bundles and mod scripts
        /// </summary>
        public bool CanLoadAssets
        {
            get
            {
                // This setting sits at the top level of the settings, not under the script
                // section.
                return ModSettings<UModSettings>.Active.allowLoadAssets;
            }
        }

        /// <summary>
        /// Gets whether mods can perform raw asset load operations
        /// This applies to layered audio files and textures
        /// </summary>
        public bool CanLoadRawAssets
        {
            get
            {
                // This is fixed to true and not tied to any setting.
                return true;
            }
        }

        /// <summary>
        /// Gets whether a mod can perform a secure scene load operation
        /// This involes on Unity Scenes, which store map and campaign content in games
        /// </summary>
        public bool CanLoadScenes
        {
            get
            {
                return ModSettings<UModSettings>.Active.allowSceneChanges;
            }
        }
    }
}
