/*
 * Tags a class with a ModClassExpose mode; derived classes do not inherit the tag.
 */
using System;

namespace UMod
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    [Serializable]
    public sealed class ModClassAttribute : Attribute
    {
        /// <summary>
        /// The initializer is always overwritten, because the constructor assigns its argument.
        /// </summary>
        public ModClassExpose ExposeSettings { get; } = ModClassExpose.ModAttribute;

        public ModClassAttribute(ModClassExpose exposeMode = ModClassExpose.ModAttribute)
        {
            ExposeSettings = exposeMode;
        }
    }
}
