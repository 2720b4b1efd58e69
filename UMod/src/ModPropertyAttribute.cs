using System;

namespace UMod
{
    /// <summary>
    /// Exposes the specified property to mods that reach game scripts by text key
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    [Serializable]
    public sealed class ModPropertyAttribute : Attribute
    {
        /// <summary>
        /// Carries no data; only its presence on a property matters.
        /// </summary>
        public ModPropertyAttribute() { }
    }
}
