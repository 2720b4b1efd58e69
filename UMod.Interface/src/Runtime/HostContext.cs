using UnityEngine;

namespace UMod.Interface.Runtime
{
    /// <summary>
    /// Contains the host's interface for mod entry points for providing mods with access to their required components
    /// </summary>
    sealed class HostContext
    {
        // Name of the field for link mirrors
        public static readonly string bridgeFieldName = "context";

        /// <summary>
        /// The host fills the host, assets, scripts and security slots. bridgeFieldName must match
        /// the "context" field name on ModScript and ModScriptBehaviour, so renaming that field
        /// needs a matching change here.
        /// </summary>
        public IModHost host;

        public IModAssets assets;

        public IModScripts scripts;

        public IModSecurity security;

        /// <summary>
        /// Leaves every service null; mod scripts start with this empty context.
        /// </summary>
        public HostContext()
        {
            
        }

        /// <summary>
        /// Stores the given references as they are, and nulls are allowed.
        /// </summary>
        public HostContext(
            IModHost host,
            IModAssets assets,
            IModScripts scripts,
            IModSecurity security)
        {
            // Copy
            this.host = host;

            // Copy
            this.assets = assets;

            // Copy
            this.scripts = scripts;

            // Copy
            this.security = security;
        }
    }
}
