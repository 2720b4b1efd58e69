using System;
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
using UMod.Shared;

namespace UMod.Interface.Link
{
    /// <summary>
    /// A primitive link member will be generated for primitive field values inside an asset, enums, integral types, floats
    /// </summary>
    [Serializable]
    sealed class LinkPrimitiveField : LinkMember
    {
        // The kind of primitive contained in this field
        [SerializeField]
        private PrimitiveType primitiveType;

        // The values contained in this field
        [SerializeField]
        private string primitiveValue = "";

        /// <summary>
        /// Returns the primitive value as string
        /// </summary>
        public string PrimitiveValue
        {
            // Invariant text is not enforced: Convert.ToString uses the current culture, so a
            // float saved as "1,5" may not parse under another culture.
            get
            {
                return primitiveValue;
            }
        }

        /// <summary>
        /// Primitive fields dont have dependent fields like complex types (which have children), primitive
        /// values are single entities and donn't require additional processing
        /// </summary>
        public override IEnumerable<LinkMember> Members
        {
            // A single value has no children.
            get
            {
                yield break;
            }
        }
        
        /// <summary>
        /// Serialize the instance field into a primitive value
        /// </summary>
        /// <param name="field"></param>
        /// <param name="instance"></param>
        public override void Serialize(FieldInfo field, object instance)
        {
            // Get the value of the field
            var fieldValue = field.GetValue(instance);

            // has to be valid
            if (fieldValue == null)
            {
                // Undefined
                return;
            }

            // note the name of the field used to access it
            this.fieldName = field.Name;
            
            // Note the string conversion of the field value
            this.primitiveValue = Convert.ToString(fieldValue);
            
            // Identify the type of field
            this.primitiveType = IdentifyType(fieldValue.GetType());
        }

        /// <summary>
        /// Serialize the array element instance into a primitive value
        /// </summary>
        /// <param name="array"></param>
        /// <param name="index"></param>
        public override void Serialize(Array array, int index)
        {
            // Get the value of the field
            var fieldValue = array.GetValue(index);

            // has to be valid
            if (fieldValue == null)
            {
                // Undefined
                return;
            }

            // note the name of the field used to access it
            this.fieldName = index.ToString();

            // Note the string conversion of the field value
            this.primitiveValue = Convert.ToString(fieldValue);
            
            // Identify the type of field
            this.primitiveType = IdentifyType(fieldValue.GetType());

        }

        /// <summary>
        /// Deserialize the primitive value into an instance given a supplied field
        /// </summary>
        /// <param name="field"></param>
        /// <param name="instance"></param>
        public override void Deserialize(FieldInfo field, object instance)
        {
            // Uses the declared field type, so a value saved from one type can be converted into a
            // field of a different compatible type.
            var fieldType = field.FieldType;

            // Any failure to parse or convert is logged and leaves the field unchanged.
            try
            {
                // A null stored value returns early in Serialize, leaving primitiveValue empty, so
                // conversion fails here and is logged.
                object converted = ConvertToExpected(fieldType);

                // Check not null
                if (converted != null)
                {
                    field.SetValue(instance, converted);
                }
            }
            catch (Exception exc)
            {
                Log.Warning(this, 
                    "'", field.DeclaringType, "' Failed to resolve linked primitive field '", 
                    FieldName, "' of type '", fieldType,
                    "'. Exception thrown: ", exc);
            }
        }

        /// <summary>
        /// Deserialize the primitive value into an array element
        /// </summary>
        /// <param name="array"></param>
        /// <param name="index"></param>
        public override void Deserialize(Array array, int index)
        {
            // The array's element type is the conversion target.
            var fieldType = array.GetType().GetElementType();
            
            // Failures leave the element at its default value.
            try
            {
                object converted = ConvertToExpected(fieldType);

                // Check not null
                if (converted != null)
                {
                    array.SetValue(converted, index);
                }
            }
            catch (Exception exc)
            {
                Log.Warning(this, 
                    "Failed to resolve linked primitive array element '", FieldName, "' of type '", 
                    array.GetType(),
                    "'. Exception thrown: ", exc);
            }
        }

        // Convert the stored value to the field's type and assign it to the instance
        private void ApplyValue(FieldInfo field, object instance)
        {
            // Converted value
            object converted = null;

            // Enums require special treatment
            if (primitiveType == PrimitiveType.EnumType)
            {
                // Parse the enum from its stored name
                converted = Enum.Parse(field.FieldType, primitiveValue);
            }
            else
            {
                // Convert to base
                converted = Convert.ChangeType(primitiveValue, field.FieldType);
            }

            // Only assign a resolved value
            if (converted != null)
            {
                // Pass the field value in the host object
                field.SetValue(instance, converted);
            }
        }

        // Return the converted value
        private object ConvertToExpected(Type expected)
        {
            // Converted valued
            object converted = null;

            // Enums require special treatment
            if (primitiveType == PrimitiveType.EnumType)
            {
                // Parse the enum from its stored name
                converted = Enum.Parse(expected, primitiveValue);
            }
            else
            {
                // Convert to base
                converted = Convert.ChangeType(primitiveValue, expected);
            }

            // Return the converted value
            return converted;
        }

        // Identify a type
        private PrimitiveType IdentifyType(Type fieldType)
        {
            // Enum is it
            if (fieldType.IsEnum)
	        {
		        // treat as an enum
                return PrimitiveType.EnumType;
	        }
            else
            {
                // treat as a value
                return PrimitiveType.ValueType;
            }
        }
    }
}
