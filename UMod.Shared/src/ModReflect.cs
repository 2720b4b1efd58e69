using System;
using System.Reflection;

namespace UMod.Shared
{
	/// <summary>
	/// Provides helpful API for reflected types, such as attribute retrival
	/// </summary>
	public static class ModReflect
	{
		/// <summary>
		/// Determines whether the given type has declared a certain attribute
		/// </summary>
		public static bool HasAttribute(Type type, Type attributeType, bool inherit = true)
		{
			// A null type or attribute type throws here.
			return type.GetCustomAttributes(attributeType, inherit).Length != 0;
		}

		/// <summary>
		/// Determines whether the given type has declared a certain attribute
		/// </summary>
		public static bool HasAttribute<T>(Type type, bool inherit = true) where T : Attribute
		{
			return HasAttribute(type, typeof(T), inherit);
		}
		
		/// <summary>
		/// Gets an attribute declared on the given type
		/// </summary>
		public static Attribute GetAttribute(Type type, Type attributeType, bool inherit = true)
		{
			object[] attributes = type.GetCustomAttributes(attributeType, inherit);
			if (attributes.Length == 0)
				return null;
			
			// When several attributes match, only the first one returned by reflection is used.
			return attributes[0] as Attribute;
		}
		
		/// <summary>
		/// Gets an attribute declared on the given type
		/// </summary>
		public static T GetAttribute<T>(Type type, bool inherit = true) where T : Attribute
		{
			return GetAttribute(type, typeof(T), inherit) as T;
		}

		/// <summary>
		/// Gets all attributes declared on the given type
		/// </summary>
		public static Attribute[] GetAttributes(Type type, Type attributeType, bool inherit = true)
		{
			object[] attributes = type.GetCustomAttributes(attributeType, inherit);
			if (attributes.Length == 0)
				return new Attribute[0];
			
			Attribute[] attributesCast = new Attribute[attributes.Length];
			Array.Copy(attributes, attributesCast, attributes.Length);
			
			return attributesCast;
		}

		/// <summary>
		/// Gets all attributes declared on the given type
		/// </summary>
		public static T[] GetAttributes<T>(Type type, bool inherit = true) where T : Attribute
		{
			object[] attributes = type.GetCustomAttributes(typeof(T), inherit);
			if (attributes.Length == 0)
				return new T[0];
			
			T[] attributesCast = new T[attributes.Length];
			// Array.Copy casts each element to T; this succeeds because GetCustomAttributes has
			// filtered by typeof(T).
			Array.Copy(attributes, attributesCast, attributes.Length);
			
			return attributesCast;
		}
	}
}
