using UnityEngine;
using UMod.Interface.Runtime;

namespace UMod.Interface
{
    /// <summary>
    /// Acts the same as a standard MonoBehaviour script except that this component will use ModEngine's
    /// update, allowing users to disable and enable the component via configuration
    /// </summary>
    public abstract class ModScriptBehaviour : MonoBehaviour, IMod
    {
        // The host this script runs on
        internal HostContext context = new HostContext();

        /// <summary>
        /// All four service properties read from context, which starts empty, so each returns null
        /// until the host fills the context.
        /// </summary>
        public IModHost ModHost
        {
            get
            {
                return context.host;
            }
        }

        public IModAssets ModAssets
        {
            get
            {
                return context.assets;
            }
        }

        public IModScripts ModScripts
        {
            get
            {
                return context.scripts;
            }
        }

        public IModSecurity ModSecurity
        {
            get
            {
                return context.security;
            }
        }

        /// <summary>
        /// Called by the host when the mod loads; the base does nothing.
        /// </summary>
        public virtual void OnModLoaded()
        {
            // For subclass override
        }

        /// <summary>
        /// Called by the host when the mod unloads; the base does nothing.
        /// </summary>
        public virtual void OnModUnload()
        {
            // For subclass override
        }

        /// <summary>
        /// Update hook run by the mod engine rather than Unity's Update, so configuration can turn
        /// it on or off.
        /// </summary>
        public virtual void OnModUpdate()
        {
            // For subclass override
        }

    }
}
