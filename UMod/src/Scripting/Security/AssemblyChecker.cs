using System.Collections.Generic;
using System.IO;

using Mono.Cecil;

using UMod.Settings;
using UMod.Shared;

namespace UMod.Scripting.Security
{
    /// <summary>
    /// Verifies an assembly's module against every restriction held in the security settings
    /// </summary>
    internal sealed class AssemblyChecker
    {
        /// <summary>
        /// The restrictions the last checked assembly failed
        /// </summary>
        private readonly List<AssemblySecurityError> errors = new List<AssemblySecurityError>();

        /// <summary>
        /// Whether the last checked assembly failed any restriction
        /// </summary>
        public bool HasErrors
        {
            get
            {
                return errors.Count != 0;
            }
        }

        /// <summary>
        /// The restrictions the last checked assembly failed
        /// </summary>
        public AssemblySecurityError[] Errors
        {
            get
            {
                return errors.ToArray();
            }
        }

        /// <summary>
        /// Reads the assembly's module and records an error for each restriction it fails
        /// </summary>
        /// <param name="assemblyData">The assembly image</param>
        public void SecurityCheckAssembly(byte[] assemblyData)
        {
            errors.Clear();

            using (ModuleDefinition module = ModuleDefinition.ReadModule(new MemoryStream(assemblyData)))
            {
                foreach (Restriction restriction in ModSettings<UModSettings>.Active.security.restrictions)
                {
                    if (restriction.Verify(module))
                        continue;

                    errors.Add(new AssemblySecurityError
                    {
                        assemblyName = module.Assembly.Name.Name,
                        moduleName = module.Name,
                        securityMessage = restriction.Message,
                        securityType = restriction.GetType().Name
                    });
                }
            }
        }
    }
}
