using System;
using UnityEngine;
using System.Collections;
using System.Reflection;
using UMod.Shared;

namespace UMod.Interface.Link
{
    /// <summary>
    /// A complex type is any value in an asset that is derived from UnityEngine.Object
    /// </summary>
    [Serializable]
    sealed class LinkComplexField : LinkMember
    {
        // The instance being serialized
        [SerializeField]
        private UnityEngine.Object complexValue = null;

        /// <summary>
        /// Return all of the members being serialized, does not return non-serializable data
        /// </summary>
        public override System.Collections.Generic.IEnumerable<LinkMember> Members
        {
            // Unity object references are stored directly, so they have no child members.
            get
            {
                yield break;
            }
        }

        /// <summary>
        /// Returns the complex object value, if it wasn't serialized this is null
        /// </summary>
        public UnityEngine.Object ComplexValue
        {
            // Null when the source field was null or serialization stopped at the type check.
            get
            {
                return complexValue;
            }
        }

        /// <summary>
        /// Serialize a complex type instance
        /// </summary>
        /// <param name="field"></param>
        /// <param name="instance"></param>
        public override void Serialize(FieldInfo field, object instance)
        {
            // Field and val type
            var fieldType = field.FieldType;

            // Undefined
            if (!typeof(UnityEngine.Object).IsAssignableFrom(fieldType))
            {
                // Warn
                Log.Warning(this,
                    "The complex value does not inherit from object");
                
                // no go
                return;
            }

            // simplez
            this.fieldName = field.Name;
            // The object reference itself is kept and stored by Unity's serializer, not copied.
            this.complexValue = field.GetValue(instance) as UnityEngine.Object;
            
        }

        /// <summary>
        /// Serialize a complex type instance
        /// </summary>
        /// <param name="array"></param>
        /// <param name="index"></param>
        public override void Serialize(Array array, int index)
        {
            // Field and val type
            var fieldType = array.GetType().GetElementType();

            // Undefined
            if (!typeof(UnityEngine.Object).IsAssignableFrom(fieldType))
            {
                // Warn
                Log.Warning(this,
                    "The complex value does not inherit from object");
                
                // no go
                return;
            }

            // simplez
            this.fieldName = index.ToString();
            // Element index as a string is the key LinkArrayField parses on deserialize.
            this.complexValue = array.GetValue(index) as UnityEngine.Object;
        }

        /// <summary>
        /// Deserialize this instance into the host object
        /// </summary>
        /// <param name="field"></param>
        /// <param name="instance"></param>
        public override void Deserialize(FieldInfo field, object instance)
        {
            // The declared field type is checked, not the stored value, so a value that does not
            // fit the field type throws in SetValue and is logged.
            var fieldType = field.FieldType;

            // Has to be a unity object, we cant deserialize otherwise
            if (!typeof(UnityEngine.Object).IsAssignableFrom(fieldType))
            {
                // No go
                return;
            }

            // A null stored value leaves the field's current value as it is, unlike the array
            // overload.
            try
            {
                // Check the reference, if it's not null, we can assume that its
                // legitimate, assets are not allowed to be null references
                if (complexValue != null)
                {
                    // Cast pass
                    field.SetValue(instance, complexValue);
                }
            }
            catch (System.Exception exc)
            {
                // A failed assignment is logged and skipped, so one field cannot stop the rest of
                // the link.
                Log.Warning(this, 
                            "Failed to resolve linked complex field '", FieldName, "' of type '", 
                            fieldType,
                            "'. Exception thrown: ", exc);
            }
        }

        /// <summary>
        /// Deserialize this instance into an array element
        /// </summary>
        /// <param name="array"></param>
        /// <param name="index"></param>
        public override void Deserialize(Array array, int index)
        {
            // Unlike the field overload, null is written too, clearing the element.
            var fieldType = array.GetType().GetElementType();

            // Has to be a unity object, we cant deserialize otherwise
            if (!typeof(UnityEngine.Object).IsAssignableFrom(fieldType))
            {
                // No go
                return;
            }

            // SetValue throws when the object does not fit the element type; this is caught below.
            try
            {
                // Set the value
                array.SetValue(complexValue, index);
            }
            catch (System.Exception exc)
            {
                // Logged rather than rethrown, so the other elements still resolve.
                Log.Warning(this, 
                            "Failed to resolve linked complex array element '", FieldName, "' of type '", 
                            array.GetType(),
                            "'. Exception thrown: ", exc);
            }
        }
    }
}
