using System;

namespace UMod.Interface
{
    /// <summary>
    /// Use this attribute to scribe an object that inherits behaviour from a virtual ModScript
    /// </summary>
    [Serializable, 
        AttributeUsage(AttributeTargets.Class,
            AllowMultiple = false)]
    public sealed class ModInheritFromAttribute : Attribute
    {
        // Backing field for property TargetClass.
        private string targetClass = "";

        /// <summary>
        /// The name of the reference class being inherited from
        /// </summary>
        public string TargetClass
        {
            // The getter returns the name as given to the constructor; null is passed through
            // unchanged.
            get
            {
                return targetClass;
            }
        }

        /// <summary>
        /// Scribe an object to inherit from a virtual class object
        /// </summary>
        /// <param name="inheritFromClass">The name of the reference class</param>
        public ModInheritFromAttribute(string inheritFromClass)
        {
            // No validation, so an empty or null name is stored and later yields an empty middle
            // segment in ModInherit's proxy string.
            targetClass = inheritFromClass;
        }
    }
}
