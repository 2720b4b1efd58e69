using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UMod.Shared;

namespace UMod.Interface.Link
{
    /// <summary>
    /// A field that maps to a standard class instance, that is not an array, enum, primitive or UnityEngine.Object derivation
    /// </summary>
    [Serializable]
    sealed class LinkInstanceField : LinkMember
    {
        // Reference to the instance
        [SerializeField]
        private TypeReference reference = null;

        // The fields of the instance
        [SerializeField]
        private LinkMember[] childMembers = null;

        /// <summary>
        /// Instance link members have children, like arrays
        /// </summary>
        public override IEnumerable<LinkMember> Members
        {
            get
            {
                return childMembers;
            }
        }

        /// <summary>
        /// Serialize this container to fields instance, using the field as the key
        /// </summary>
        /// <param name="field"></param>
        /// <param name="instance"></param>
        public override void Serialize(FieldInfo field, object instance)
        {
            // Get the field value and reference
            var fieldValue = field.GetValue(instance);

            // has to be valid
            if (fieldValue == null)
            {
                // Undefined
                return;
            }

            // Note the type
            reference = new TypeReference(
                fieldValue.GetType());

            // This operation uses reflection
            var reflector = new LinkReflector();

            // Create some link members
            var members = new List<LinkMember>();

            // For every serializable member
            foreach (var member in reflector.Reflect(fieldValue.GetType()))
            {
                // Create a member container
                var container = LinkMember.CreateForType(link, 
                    member.GetValue(fieldValue)?.GetType() ?? member.FieldType);

                // Not null?
                if (container != null)
                {
                    // Serialize the member in the container
                    container.Serialize(member, fieldValue);

                    // Add to the list
                    members.Add(container);
                }
            }

            // store the field name and child members
            this.fieldName = field.Name;
            this.childMembers = members.ToArray();
        }

        /// <summary>
        /// Serialize this instance from an array index
        /// </summary>
        /// <param name="array"></param>
        /// <param name="index"></param>
        public override void Serialize(Array array, int index)
        {
            // Note the type
            reference = new TypeReference(
                array.GetType().GetElementType());

            // This operation uses reflection
            var reflector = new LinkReflector();

            // Create some link members
            var members = new List<LinkMember>();

            // get the element
            var element = array.GetValue(index);

            // A null element is left undefined, and stays null when rebuilt
            if (element == null)
            {
                return;
            }

            // For every serializable member
            foreach (var member in reflector.Reflect(array.GetType().GetElementType()))
            {
                // Create a member container
                var container = LinkMember.CreateForType(link,
                    member.GetValue(element)?.GetType() ?? member.FieldType);

                // Not null?
                if (container != null)
                {
                    // Serialize the member in the container
                    container.Serialize(member, element);

                    // Add to the list
                    members.Add(container);
                }
            }

            // Note the element identity
            fieldName = index.ToString();

            this.childMembers = members.ToArray();
        }

        /// <summary>
        /// Deserialize this member into an instance, using the field as the key
        /// </summary>
        /// <param name="field"></param>
        /// <param name="instance"></param>
        public override void Deserialize(FieldInfo field, object instance)
        {
            // Resolve the link instance
            object linkInstance = reference.RequestLinkInstance(
                link.Identity, link.gameObject);

            // This operation uses reflection
            var reflector = new LinkReflector();

            // For every serializable field
            foreach (var lfield in reflector.Reflect(linkInstance.GetType()))
            {
                // find it in our members
                foreach (var lmember in childMembers)
                {
                    if (lmember.FieldName == lfield.Name)
                    {
                        lmember.Deserialize(lfield, linkInstance);
                    }
                }
            }

            // Set our input
            field.SetValue(instance, linkInstance);
        }

        /// <summary>
        /// Deserialize this member into an array index
        /// </summary>
        /// <param name="array"></param>
        /// <param name="index"></param>
        public override void Deserialize(Array array, int index)
        {
            // Resolve the link instance
            object linkInstance = reference.RequestLinkInstance(
                link.Identity, link.gameObject);

            // This operation uses reflection
            var reflector = new LinkReflector();

            // For every serializable field
            foreach (var lfield in reflector.Reflect(linkInstance.GetType()))
            {
                // find it in our members
                foreach (var lmember in childMembers)
                {
                    if (lmember.FieldName == lfield.Name)
                    {
                        lmember.Deserialize(lfield, linkInstance);
                    }
                }
            }

            // Set our input
            array.SetValue(linkInstance, index);
        }
    }
}
