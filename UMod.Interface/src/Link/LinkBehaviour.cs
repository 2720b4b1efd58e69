using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UMod.Shared;

namespace UMod.Interface.Link
{
    /// <summary>
    /// Container that will be attached to a host object for the duration of a link
    /// </summary>
    [Serializable,
     Shared.ModDontCompile]
    sealed class LinkBehaviour : MonoBehaviour
    {
        // Whether or not this link is runtime or compile link
        private LinkType linkType;

        // The reference to the mod being linked
        [SerializeField]
        private TypeReference reference = null;

        // Whether or not this link is to a scene link
        [SerializeField]
        private bool isSceneLink = false;

        // The link fields being contained
        [SerializeField]
        private LinkMember[] members = null;

        // On link created event
        public static event Action<LinkBehaviour> OnLinkCreated;

        /// <summary>
        /// Returns the mod object identity that handles assigning an instance of this script to a host object
        /// </summary>
        public ModObjectIdentity ObjectIdentity
        {
            // Looked up on each access; null when the GameObject has no ModObjectIdentity, and
            // Identity then throws.
            get
            {
                return GetComponent<ModObjectIdentity>();
            }
        }

        /// <summary>
        /// The object that should be assigned to this link type
        /// </summary>
        public ModIdentity Identity
        {
            get
            {
                // Dereferences ObjectIdentity, so a missing ModObjectIdentity component fails
                // here.
                return ObjectIdentity.ModIdentity;
            }
        }

        /// <summary>
        /// This members that are contained in this link
        /// </summary>
        public IEnumerable<LinkMember> Members
        {
            get
            {
                // Null until Serialize has run.
                return members;
            }
        }

        // Used for mods that inherit MonoBehaviour and want to deserialize
        private void Awake()
        {
            // Not in editor
            if (Application.isPlaying)
            {
                // Fire the handler
                ModEvent.Invoke(OnLinkCreated, this);

                // resolve the instance
                object instance = reference.RequestLinkInstance(
                    GetComponent<ModObjectIdentity>().ModIdentity,
                    gameObject);

                // Not null?
                if (instance != null)
                {
                    // Resolve the link fields
                    this.Deserialize(instance);
                }

                // Who needs us?
                Destroy(this);
            }
        }

        /// <summary>
        /// Marks this link instance as being part of a compile-time link, for example when the mod is tied to a
        /// when its not a ModScript
        /// </summary>
        public void MarkAsCompileTimeLinked()
        {
            // Only assigned here; the field is not marked for serialization, so the mark is lost
            // when the link is saved.
            linkType = LinkType.CompileTimeLink;
        }

        /// <summary>
        /// Generate serializable link data based on the host object and asset instance
        /// </summary>
        /// <param name="target"></param>
        public void Serialize(object target)
        {
            // Note our reference and the members being defined
            reference = new TypeReference(target.GetType());

            // This operation uses reflection
            var reflector = new LinkReflector();

            // Create some link members
            var members = new List<LinkMember>();

            // For every serializable member
            foreach (var member in reflector.Reflect(target.GetType()))
            {
                // Create a member container
                var container = LinkMember.CreateForType(this, member.FieldType);
                
                // Not null?
                if (container == null)
                {
                    // Warn and continue
                    Log.Warning(this,
                        "Failed to create a suitable link containter for type '", member.FieldType, 
                        "'");

                    // Skip this member
                    continue;
                }

                // Serialize the member in the container
                container.Serialize(member, target);

                // Add to the list
                members.Add(container);
            }

            // Assign the members
            this.members = members.ToArray();
        }

        /// <summary>
        /// Deserialize the link member data into the host instance
        /// </summary>
        /// <param name="target"></param>
        public void Deserialize(object target)
        {
            // get the type
            var type = target.GetType();

            // This operation uses reflection
            var reflector = new LinkReflector();

            // For every serializable member
            foreach (var field in reflector.Reflect(type))
            {
                // Locate the member
                var linkMember = FindMember(field.Name);
               
                // Not null?
                if (linkMember != null)
                {
                    // Perform member link
                    linkMember.Deserialize(field, target);
                }
            }
        }

        /// <summary>
        /// Locate a link behaviour for a substitute assigned to a host object
        /// </summary>
        /// <param name="script"></param>
        /// <returns></returns>
        public static LinkBehaviour FindBehaviourForScript(
            UnityEngine.MonoBehaviour script)
        {
            // Extract the script type name 
            string typeName = script.GetType().FullName;

            // iterate them
            foreach (var behaviour in 
                script.gameObject.GetComponents<LinkBehaviour>())
            {
                // is this for my type
                if (behaviour.reference.ScriptName == typeName)
                {
                    // There's our link
                    return behaviour;
                }
            }

            // Not found
            return null;
        }
        
        /// <summary>
        /// Creates a link behaviour attached to a host object deriving from mono
        /// </summary>
        /// <param name="substitute"></param>
        /// <param name="sceneLink"></param>
        /// <returns></returns>
        public static LinkBehaviour CreateLink(
            UnityEngine.MonoBehaviour substitute,
            bool sceneLink)
        {
            // Create a component based on the object being linked
            var linkBehaviour =
                substitute.gameObject.AddComponent<LinkBehaviour>();

            // Set the scene flag
            linkBehaviour.isSceneLink = sceneLink;

            // Return it
            return linkBehaviour;
        }

        // Assembly strings not to parse for serialization
        private static string[] skipAssemblies = new string[]{
            "Unity",
        };

        /// <summary>
        /// Locates the link member container by the field name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private LinkMember FindMember(string name)
        {
            // Try to find it
            foreach (var member in members)
            {
                // Check the name of the field
                if (member.FieldName == name)
                {
                    // Return this member
                    return member;
                }
            }

            // Return null, the member wasn't found
            return null;
        }
    }
}
