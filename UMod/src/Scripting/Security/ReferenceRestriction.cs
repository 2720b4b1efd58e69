using System;

using UnityEngine;

using Mono.Cecil;

namespace UMod.Scripting.Security
{
    /// <summary>
    /// A restriction on any external referenced assemblies
    /// </summary>
    [Serializable]
    public sealed class ReferenceRestriction : Restriction
    {
        /// <summary>
        /// Gets the reference name string
        /// </summary>
        public string RestrictedName
        {
            get
            {
                return referenceName;
            }
        }

        /// <summary>
        /// Gets the restriction failure message
        /// </summary>
        public override string Message
        {
            get
            {
                return string.Format("The references assembly '{0}' is prohibited and cannot be referenced", referenceName);
            }
        }

        /// <summary>
        /// The reference name string
        /// </summary>
        [SerializeField]
        private string referenceName = string.Empty;

        /// <summary>
        /// Creates a restriction on an assembly which cannot be referenced
        /// </summary>
        /// <param name="referenceName"></param>
        public ReferenceRestriction(string referenceName)
        {
            this.referenceName = referenceName;
        }

        /// <summary>
        /// Verifies that a module does not perfom a restricted reference operation
        /// </summary>
        /// <param name="module">The module to verify</param>
        /// <returns>A value determining whether this verification failed</returns>
        public override bool Verify(ModuleDefinition module)
        {
            // An empty name restricts nothing. True means the module passes, and false means it
            // breaks the restriction.
            if (string.IsNullOrEmpty(referenceName))
                return true;

            // Only this module's direct assembly references are listed. Just the simple name is
            // compared, so version, culture and key do not matter.
            foreach(AssemblyNameReference reference in module.AssemblyReferences)
            {
                string name = reference.Name;

                // The comparison is case-sensitive, and the first match stops the scan.
                if (string.Compare(referenceName, name) == 0)
                    return false;
            }
            return true;
        }
    }
}
