using System;

namespace UMod
{
    /// <summary>
    /// Exposes the specified method to mods that reach game scripts by text key
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    [Serializable]
    public sealed class ModMethodAttribute : Attribute
    {
        /// <summary>
        /// Carries no data; only its presence on a method matters.
        /// </summary>
        public ModMethodAttribute() { }
    }
}
