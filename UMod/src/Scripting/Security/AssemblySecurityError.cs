namespace UMod.Scripting.Security
{
    /// <summary>
    /// A result of a security check in which the assembly (script) failed to meet policy requirements
    /// This instance will denote the assembly name, module name, security message and security message type
    /// </summary>
    public struct AssemblySecurityError
    {
        /// <summary>
        /// The CLR assembly name
        /// </summary>
        public string assemblyName;

        /// <summary>
        /// The CLR module name
        /// </summary>
        public string moduleName;

        /// <summary>
        /// The security check verification message
        /// </summary>
        public string securityMessage;

        /// <summary>
        /// The security check verification type (restriction)
        /// </summary>
        public string securityType;

        /// <summary>
        /// Formats the assembly error like so
        /// Security Check Failed (type) : [Assembly, Module] : Message
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // For example, type "Namespace", assembly "Mod", module "Mod.dll" and message "X" give
            // "Security Check Failed (Namespace) : [Mod, Mod.dll] : X".
            return string.Format("Security Check Failed ({0}) : [{1}, {2}] : {3}", securityType, assemblyName, moduleName, securityMessage);
        }
    }
}
