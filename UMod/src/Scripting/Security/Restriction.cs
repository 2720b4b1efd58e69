using System;

using Mono.Cecil;

namespace UMod.Scripting.Security
{
    /// <summary>
    /// A restriction from impure or potentially unsafe code
    /// Verification of a restriction is perfomed against script Cecil modules quickly before they are loaded
    /// assuming you are using a critical security gauge or stricter, this will be enforced
    /// </summary>
    [Serializable]
    public abstract class Restriction
    {
        /// <summary>
        /// The restriction message to display on a failed verification
        /// </summary>
        public abstract string Message
        {
            // This is shown when Verify returns false. Implementations return true when the module
            // passes and false when it breaks the restriction.
            get;
        }

        /// <summary>
        /// Verifies this restriction against a module
        /// </summary>
        /// <param name="module">The cecil module to verify</param>
        /// <returns>A value determining if module verification failed</returns>
        public abstract bool Verify(ModuleDefinition module);
    }
}
