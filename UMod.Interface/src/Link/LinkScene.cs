using System;
using UnityEngine;
using UMod.Shared;

namespace UMod.Interface.Link
{
    /// <summary>
    /// Mods linked to scenes need to only be linked once a scene has loaded, allowing changing scenes to reload the
    /// mod via events, this script will be attached to a unity scene and will help with linking
    /// </summary>
    sealed class LinkScene : MonoBehaviour
    {
        /// <summary>
        /// Called when a scene has been linked and should have it's link scripts relinked
        /// </summary>
        public static event Action<LinkScene> OnLinkScene;

        /// <summary>
        /// When this script is awake, we will send an event that all associated scene-linked link scripts should be
        /// linked to their substitute inside the scene
        /// </summary>
        private void Awake()
        {
            // Not in editor
            if (Application.isPlaying)
            {
                // Fire the handler
                ModEvent.Invoke(OnLinkScene, this);
            }
        }

        /// <summary>
        /// This script should be called in the case that a scene should be linked, e.g in delete case or editor case
        /// </summary>
        public void RelinkScene()
        {

        }
    }
}
