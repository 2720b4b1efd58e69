using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UMod.Interface.Link
{
    /// <summary>
    /// Reflects members on a type based on serializable criteria that LinkBehaviour requires
    /// </summary>
    sealed class LinkReflector
    {
        /// <summary>
        /// Reflects a type, returns only fields that satisfy link serializable conditions. Private fields
        /// must have the attribute SerializeField present to be visible.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public IEnumerable<FieldInfo> Reflect(Type type)
        {
            // Get the fields of the type
            foreach (var field in 
            type.GetFields(
                BindingFlags.Instance |
                BindingFlags.Public |
                BindingFlags.NonPublic))
            {
                // Check the accessibility of the field
                if (field.IsPrivate || field.IsAssembly)
                {
                    // Check SerializeField condition
                    if (!CheckFieldIsSerializable(field))
                    {
                        // Skip this field
                        continue;
                    }
                }

                // Return the field
                yield return field;
            }
        }

        // Check whether a field is serializable based on criteria
        private bool CheckFieldIsSerializable(FieldInfo info)
        {
            // Get the attributes
            var attributes = info.GetCustomAttributes(
                typeof(SerializeField),
                true);

            // Do we have some
            if (attributes.Length != 0)
            {
                // Marked as serializable
                return true;
            }

            // Not serializable
            return false;
        }
    }
}
