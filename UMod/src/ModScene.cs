using System;
using UnityEngine;
using UMod.Shared;
using UMod.Settings;

namespace UMod
{
    /// <summary>
    /// Manages scene requests from mods
    /// </summary>
    public static class ModScene
    {
        /// <summary>
        /// Fires when a mod requests to load a new scene
        /// </summary>
        public static event Action<string> OnModSceneLoadRequest;

        /// <summary>
        /// Called when a mod requests to load a new scene
        /// </summary>
        /// <param name="newScene">The new scene</param>
        public static void RequestSceneChange(string newScene)
        {
            // The host settings act as the gate; when changes are disallowed, subscribers are
            // never notified.
            if (!ModSettings<UModSettings>.Active.allowSceneChanges)
            {
                Log.Warning(typeof(ModScene), "A scene load request was issued but scene changes are disabled in the host settings");
                return;
            }

            Log.Message(typeof(ModScene), "Requesting scene change");
            // Any subscriber takes over completely, and the built-in load runs only when nobody is
            // listening.
            if (OnModSceneLoadRequest != null)
            {
                ModEvent.Invoke(OnModSceneLoadRequest, newScene);
            }
            else
            {
                DefaultSceneChange(newScene);
            }
        }

        private static void DefaultSceneChange(string newScene)
        {
            // Loads by scene name through Unity; the name has to exist in the build.
            Application.LoadLevel(newScene);
        }
    }
}
