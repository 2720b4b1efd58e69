using UnityEngine;
using UMod.Interface.Runtime;

namespace UMod.Interface
{
    /// <summary>
    /// Constructs a basic UMod script object that handles Load/Unload and Update logic, see ModScriptBehaviour for
    /// a MonoBehaviour version of this object
    /// </summary>
    public abstract class ModScript : IMod
    {
        // The host this script runs on
        internal HostContext context = new HostContext();

        /// <summary>
        /// Same shape as ModScriptBehaviour for scripts that are not components; every service is
        /// null until the context is set.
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
        /// Load, unload and update hooks are empty so subclasses override only the ones they need.
        /// </summary>
        public virtual void OnModLoaded()
        {
            // For subclass override
        }

        public virtual void OnModUnload()
        {
            // For subclass override
        }

        public virtual void OnModUpdate()
        {
            // For subclass override
        }
    }
}
