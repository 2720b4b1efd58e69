// Stand-in for the game engine's object types, written from the calls the project makes; not the engine.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Base of every engine object. A destroyed object compares equal to null and is false as a bool.
	/// </summary>
	public class Object
	{
		private string objectName = "";
		private bool destroyed;

		public string name
		{
			get { return NameOwner.objectName; }
			set { NameOwner.objectName = value; }
		}

		// A component shares the name of its GameObject
		private Object NameOwner
		{
			get { Component component = this as Component; return component != null ? component.gameObject : this; }
		}

		internal bool IsDestroyed
		{
			get { return destroyed; }
		}

		internal void MarkDestroyed()
		{
			destroyed = true;
		}

		// A copy of every field of this object, alive whatever the original's state
		internal Object FieldCopy()
		{
			Object copy = (Object)MemberwiseClone();
			copy.destroyed = false;
			return copy;
		}

		public static void Destroy(Object obj)
		{
			EngineLoop.ScheduleDestroy(obj);
		}

		public static Object Instantiate(Object original)
		{
			return EngineLoop.Copy(original, false, new Vector3(), Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return EngineLoop.Copy(original, true, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Instantiate((Object)original, position, rotation);
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return EngineLoop.FindObjects<T>();
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aIsNull = (object)a == null || a.destroyed;
			bool bIsNull = (object)b == null || b.destroyed;
			if (aIsNull || bIsNull)
				return aIsNull && bIsNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object obj)
		{
			return obj != null;
		}

		public override bool Equals(object other)
		{
			return base.Equals(other);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)Activator.CreateInstance(typeof(T), true);
		}
	}

	public class Material : Object
	{
	}

	/// <summary>
	/// Raw bytes of an asset, as asset bundles and resources hand them out.
	/// </summary>
	public class TextAsset : Object
	{
		private readonly byte[] data;

		internal TextAsset(string name, byte[] data)
		{
			this.name = name;
			this.data = data;
		}

		public byte[] bytes
		{
			get { return data; }
		}
	}
}
