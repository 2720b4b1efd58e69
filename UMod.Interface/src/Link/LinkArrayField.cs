using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UMod.Shared;

namespace UMod.Interface.Link
{
    /// <summary>
    /// An array link member will be generate for any array in the host asset, these link members can contain more
    /// link members, with each member mapping to an array element index
    /// </summary>
    [Serializable]
    sealed class LinkArrayField : LinkMember
    {
        // The element type contained in this array
        [SerializeField]
        private TypeReference elementReference = null;

        // The length of this array
        [SerializeField]
        private int arrayLength = 0;

        // Members of this array
        [SerializeField]
        private LinkMember[] linkElements = null;

        /// <summary>
        /// Array link members have children, similar to instance links
        /// </summary>
        public override IEnumerable<LinkMember> Members
        {
            // Holds one member per element, each carrying its index as FieldName, which
            // Deserialize parses back.
            get
            {
                return linkElements;
            }
        }

        /// <summary>
        /// Called by the link behaviour with the host object field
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

            // Note the element reference
            elementReference = new TypeReference(
                field.FieldType.GetElementType());

            // Serialize the array elements
            var members = new List<LinkMember>();

            // Get the array
            var validArray = fieldValue as Array;

            // Set the length
            arrayLength = validArray.Length;

            // Counter
            var fieldIndex = 0;

            // child fields
            foreach (var element in validArray)
            {
                // Create a new member
                var member = LinkMember.CreateForType(
                    link, elementReference.ReferenceType);

                // Serialize the element
                member.Serialize(validArray, fieldIndex++);

                // Add to the list
                members.Add(member);
            }

            // store the field name and link elements for later
            this.fieldName = field.Name;
            // The length is stored separately from linkElements, so elements that fail to
            // serialize or fall outside the range leave default values in the rebuilt array.
            linkElements = members.ToArray();
        }

        /// <summary>
        /// Not supported, arrays of arrays are not handled
        /// </summary>
        /// <param name="array"></param>
        /// <param name="index"></param>
        public override void Serialize(Array array, int index)
        {
            // Nested arrays are rejected on purpose: an element link cannot itself hold an array.
            throw new InvalidOperationException(
                "Arrays of arrays are not yet supported");
        }

        /// <summary>
        /// Called by the link behaviour with the field and host instance
        /// </summary>
        /// <param name="field"></param>
        /// <param name="instance"></param>
        public override void Deserialize(FieldInfo field, object instance)
        {
            // Create the new instance
            Array newArray = Array.CreateInstance(
                elementReference.ReferenceType,
                arrayLength);

            // resolve its members
            foreach (var member in linkElements)
            {
                // Try to locate the element index
                int index = -1;

                // resolve it
                if (int.TryParse(member.FieldName, out index) &&
                    index >= 0 && 
                    index < newArray.Length)
                {
                    // resolve member
                    member.Deserialize(
                        newArray, index);
                }
            }

            // Set array
            field.SetValue(instance, newArray);
        }

        /// <summary>
        /// Not supported, arrays of arrays are not handled
        /// </summary>
        /// <param name="array"></param>
        /// <param name="index"></param>
        public override void Deserialize(Array array, int index)
        {
            // Mirrors the Serialize overload: nested array elements cannot be rebuilt.
            throw new InvalidOperationException(
                "Arrays of arrays are not yet supported");
        }
    }
}
