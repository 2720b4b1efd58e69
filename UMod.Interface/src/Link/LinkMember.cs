using System;
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
using UMod.Shared;

namespace UMod.Interface.Link
{
    /// <summary>
    /// Base link member, used for providing an abstract interface to all LinkMembers. Members are serializable scriptable objects that can help a LinkBehaviour rebuild 
    /// a class instance in a virtual assembly
    /// </summary>
    [Serializable]
    abstract class LinkMember : ScriptableObject
    {
        // The fields field name
        [SerializeField]
        protected string fieldName = "";

        // The link instance containing this member
        [HideInInspector, 
            SerializeField]
        protected LinkBehaviour link;

        /// <summary>
        /// If the instance that will be used to deserialize the previously serialized data requires additional processing
        /// </summary>
        public abstract IEnumerable<LinkMember> Members
        {
            // Child members; only the array and instance fields return any.
            get;
        }

        /// <summary>
        /// This member can pass it's serialize to an external call
        /// </summary>
        /// <param name="field"></param>
        /// <param name="instance"></param>
        public abstract void Serialize(FieldInfo field, object instance);

        /// <summary>
        /// Serialize this member as an index in an array
        /// </summary>
        /// <param name="array"></param>
        /// <param name="index"></param>
        public abstract void Serialize(Array array, int index);

        /// <summary>
        /// This member can pass it's deserialize to an external call
        /// </summary>
        /// <param name="field"></param>
        /// <param name="instance"></param>
        public abstract void Deserialize(FieldInfo field, object instance);

        /// <summary>
        /// Deserialize this member at an array index
        /// </summary>
        /// <param name="array"></param>
        /// <param name="index"></param>
        public abstract void Deserialize(Array array, int index);

        /// <summary>
        /// Return the name of the member
        /// </summary>
        public string FieldName
        {
            // A field name, or an element index as a decimal string for array members.
            get
            {
                return fieldName;
            }
        }

        /// <summary>
        /// Whether or not the deserialize process should wait until a second pass (if this member has children) to complete (yeah I don't know the exact
        /// reason why this would be necessary except for some awkward reference cases that may arise, if a member has children)
        /// </summary>
        public virtual bool DelayedLink
        {
            // Never true in this base class and not overridden by the shown members.
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Internal method for determining what members field type is, what member constructor should be called and returns a pre-initialized member
        /// for interfacing with the assembly mirroring process
        /// </summary>
        /// <param name="link"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static LinkMember CreateForType(
            LinkBehaviour link, Type type)
        {
            // Create the member container
            LinkMember member = null;

            // Possible types
            if (!typeof(UnityEngine.Object).IsAssignableFrom(type))
            {
                // could be a
                if (type.IsPrimitive ||
                    type == typeof(string) ||
                    type.IsEnum)
                {
                    // primitive type (might also include structs in rare situations)
                    member = ScriptableObject.CreateInstance<LinkPrimitiveField>();
                }
                else if(type.IsArray)
                {
                    //array type
                    member = ScriptableObject.CreateInstance<LinkArrayField>();
                }
                else if(type.IsClass || type.IsValueType)
                {
                    //instance type
                    member = ScriptableObject.CreateInstance<LinkInstanceField>();
                }
            }
            else
            {
                // complex type
                member = ScriptableObject.CreateInstance<LinkComplexField>();
            }

            // set the link assignment
            if (member != null)
            {
                // Each member keeps its LinkBehaviour so instance fields can request instances
                // with its identity and GameObject. Unsupported types, such as pointers, return
                // null, and callers must skip them.
                member.link = link;
            }

            // return it
            return member;
        }
    }
}
