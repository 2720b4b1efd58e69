// Stand-in for the game engine's scene objects and components, written from the calls the project makes; not the engine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		private readonly List<Component> components = new List<Component>();
		private readonly Transform ownTransform = new Transform();

		public GameObject(string name)
		{
			this.name = name;
			Attach(ownTransform);
			EngineLoop.Register(this);
		}

		public Transform transform
		{
			get { return ownTransform; }
		}

		internal List<Component> Components
		{
			get { return components; }
		}

		// Runs the component's Awake, then OnEnable, before returning it
		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			Component component = (Component)Activator.CreateInstance(componentType, true);
			Attach(component);
			EngineLoop.Wake(component);
			return component;
		}

		public T GetComponent<T>()
		{
			foreach (Component component in components)
				if (component is T && component != null)
					return (T)(object)component;
			return default(T);
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component component in components)
				if (component is T && component != null)
					found.Add((T)(object)component);
			return found.ToArray();
		}

		internal void Attach(Component component)
		{
			component.Owner = this;
			components.Add(component);
		}
	}

	public class Component : Object
	{
		private GameObject owner;

		public GameObject gameObject
		{
			get { return owner; }
		}

		public Transform transform
		{
			get { return owner.transform; }
		}

		internal GameObject Owner
		{
			set { owner = value; }
		}

		public T GetComponent<T>()
		{
			return owner.GetComponent<T>();
		}
	}

	public class Transform : Component
	{
		private Vector3 worldPosition;
		private Quaternion worldRotation = Quaternion.identity;
		private Transform parent;
		private readonly List<Transform> children = new List<Transform>();

		internal Transform()
		{
		}

		/// <summary>
		/// Stored as a plain world value, so moving a parent leaves its children where they are,
		/// whereas in Unity children follow their parent.
		/// </summary>
		public Vector3 position
		{
			get { return worldPosition; }
			set { worldPosition = value; }
		}

		public Quaternion rotation
		{
			get { return worldRotation; }
			set { worldRotation = value; }
		}

		internal List<Transform> Children
		{
			get { return children; }
		}

		public void SetParent(Transform newParent)
		{
			if ((object)parent != null)
				parent.children.Remove(this);
			parent = newParent;
			if ((object)parent != null)
				parent.children.Add(this);
		}
	}

	public class Behaviour : Component
	{
		private bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set { isEnabled = value; }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		private bool started;

		internal bool HasStarted
		{
			get { return started; }
			set { started = value; }
		}

		// Runs the routine to its first yield at once; the frame loop resumes it
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return EngineLoop.StartCoroutine(this, routine);
		}
	}

	public class Renderer : Component
	{
		private Material assigned;

		public Material material
		{
			// Gives back the assigned material itself; Unity's getter hands out an instance copy
			// of the renderer's material.
			get { return assigned; }
			set { assigned = value; }
		}
	}

	public sealed class Coroutine
	{
		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Owner = owner;
			Routine = routine;
		}

		internal MonoBehaviour Owner { get; }
		internal IEnumerator Routine { get; }
		internal object WaitingOn { get; set; }
		internal int YieldFrame { get; set; }
		internal bool Ended { get; set; }
	}
}
