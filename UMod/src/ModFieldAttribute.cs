using System;

namespace UMod
{
    /// <summary>
    /// Indicates that the specified field is serialized
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    [Serializable]
    public sealed class ModFieldAttribute : Attribute
    {
        /// <summary>
        /// Carries no data; only its presence on a field matters.
        /// </summary>
        public ModFieldAttribute() { }
    }
}
