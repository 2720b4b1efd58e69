using System;
using UnityEngine;
using System.Reflection;
using UMod.Shared;

namespace UMod.Interface.Link
{
    /// <summary>
    /// Immutable type data that contains assembly name, and script name. This reference will be used by LinkBehaviour to determine what type this behaviour
    /// is representing in its associated link container.
    /// </summary>
    [Serializable]
    sealed class TypeReference
    {
        // action to fire when linking a reference
        public static Func<Type, Assembly> onLinkAssembly;

        // on link instance request
        public static Func<ModIdentity, TypeReference, object> onLinkRequest;

        /// <summary>
        /// Set by RequestLinkInstance so handlers can reach the object being linked; it is not
        /// serialized.
        /// </summary>
        private GameObject targetObject;

        // Backing fields for properties AssemblyName and Script
        [SerializeField]
        private string assemblyName = "Undefined",
            scriptName = "Undefined";

        // Backing field for property IsMonobehaviour
        [SerializeField]
        private bool isMonobehaviour = true;

        /// <summary>
        /// Returns the target link object
        /// </summary>
        public GameObject Target
        {
            // Null until RequestLinkInstance has been called.
            get
            {
                return targetObject;
            }
        }

        /// <summary>
        /// Gets the script name of the target script instance
        /// </summary>
        public string ScriptName
        {
            get
            {
                return this.scriptName;
            }
        }

        /// <summary>
        /// Returns a string representing the type name
        /// </summary>
        public string TypeString
        {
            get
            {
                // Assembly-qualified form "Full.Type.Name, AssemblyName", e.g. "Game.Door,
                // GameMods", the form Type.GetType accepts.
                return string.Format(
                    "{0}, {1}", 
                    this.scriptName,
                    this.assemblyName);
            }
        }

        /// <summary>
        /// Returns the reference type
        /// </summary>
        public Type ReferenceType
        {
            // Resolved afresh on each access; null when the assembly is not loaded or was left at
            // "Undefined".
            get
            {
                return Type.GetType(TypeString);
            }
        }

        /// <summary>
        /// Identifies that this reference is unity type
        /// </summary>
        public bool IsUnityType
        {
            // Compares by substring, so any assembly whose full name contains UnityEngine's
            // assembly name counts as Unity.
            get
            {
                return this.assemblyName.Contains(
                       typeof(UnityEngine.Object).Assembly.GetName().Name);
            }
        }

        /// <summary>
        /// Whether this reference is a behaviour (inherit from monobehaviour) subclass
        /// </summary>
        public bool IsMonoBehaviour
        {
            // True for any UnityEngine.Object subclass, such as ScriptableObject, not only
            // MonoBehaviour.
            get
            {
                return isMonobehaviour;
            }
        }

        /// <summary>
        /// Parameterless constructor kept so serialization can create the object; the names stay
        /// "Undefined".
        /// </summary>
        public TypeReference()
        {
            
        }

        /// <summary>
        /// Initializes an instance of the reference type
        /// </summary>
        /// <param name="type"></param>
        public TypeReference(Type type)
        {
            // Note name
            this.scriptName = type.FullName;

            // Note whether it is monobehaviour or not
            this.isMonobehaviour = typeof(UnityEngine.Object).IsAssignableFrom(
                type);

            // Get the assembly
            Assembly assembly = ModEvent.Invoke(onLinkAssembly, type);

            // Not null?
            if (assembly != null)
            {
                // note assembly target
                this.assemblyName = assembly.FullName;
            }
        }

        /// <summary>
        /// Ask LinkBehaviour for a host implementation of this reference target
        /// </summary>
        /// <returns></returns>
        public object RequestLinkInstance(
            ModIdentity identity, GameObject go = null)
        {
            // Records the target before raising the event so the handler can read Target.
            this.targetObject = go;

            // Create the reference instance
            return ModEvent.Invoke(
                onLinkRequest, identity, this);
        }

        /// <summary>
        /// Equality and hashing both use TypeString, so two references to one type in one assembly
        /// are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            // type check
            if (obj == null)
            {
                return false;
            }

            // Cast
            TypeReference cast = obj as TypeReference;

            // Type check
            if (cast == null)
            {
                return false;
            }

            // equal?
            return this.TypeString == cast.TypeString;
        }

        /// <summary>
        /// Kept consistent with Equals by hashing the same string.
        /// </summary>
        public override int GetHashCode()
        {
            // Hash by the type string
            return this.TypeString.GetHashCode();
        }

        /// <summary>
        /// Returns the same assembly-qualified string that equality compares.
        /// </summary>
        public override string ToString()
        {
            // Return the string
            return this.TypeString;
        }
    }
}
