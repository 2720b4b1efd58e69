using System;

using UnityEngine;

using Mono.Cecil;
using UMod.Shared;

namespace UMod.Scripting.Security
{
    /// <summary>
    /// A restriction on any CLR namespaces this assembly cannot reference
    /// </summary>
    [Serializable]
    public sealed class NamespaceRestriction : Restriction
    {
        /// <summary>
        /// Get the restricted namespace name
        /// </summary>
        public string RestrictedNamespace
        {
            get
            {
                return namespaceName;
            }
        }

        /// <summary>
        /// Gets the failure message
        /// </summary>
        public override string Message
        {
            get
            {
                return string.Format("The namespace '{0}' is prohibited and cannot be referenced", namespaceName);
            }
        }

        /// <summary>
        /// The CLR namespace name string
        /// </summary>
        [SerializeField]
        private string namespaceName = string.Empty;

        /// <summary>
        /// Creates a restriction on a CLR namespace which cannot be used in any CLR instruction
        /// </summary>
        /// <param name="restrictedName">The restricted CLR namespace name</param>
        public NamespaceRestriction(string restrictedName)
        {
            this.namespaceName = restrictedName;
        }

        /// <summary>
        /// Verifies that a module does not reference any external namespaces
        /// </summary>
        /// <param name="module">The module to verify</param>
        /// <returns>A value determining whether this verification failed</returns>
        public override bool Verify(ModuleDefinition module)
        {
            // An empty name restricts nothing. True means the module passes, and false means it
            // breaks the restriction.
            if (string.IsNullOrEmpty(namespaceName))
                return true;

            // Only types referenced from other modules are scanned. The match is case-sensitive and
            // takes child namespaces too, so "System.IO" also catches "System.IO.Compression". A
            // nested type is matched by the namespace of its outermost declaring type.
            foreach (TypeReference reference in module.GetTypeReferences())
            {
                TypeReference outer = reference;
                while (outer.DeclaringType != null)
                    outer = outer.DeclaringType;
                string name = outer.Namespace;

                // The first match stops the scan.
                if (string.Compare(namespaceName, name) == 0 || name.StartsWith(namespaceName + ".", StringComparison.Ordinal))
                    return false;
            }
            return true;
        }
    }
}
