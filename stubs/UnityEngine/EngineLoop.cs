// Stand-in for the game engine's frame loop; not the engine. AdvanceFrame is the one call a host program
// or a test makes to run a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineLoop
	{
		private static readonly List<GameObject> objects = new List<GameObject>();
		private static readonly List<Coroutine> coroutines = new List<Coroutine>();
		private static readonly List<Object> pendingDestroys = new List<Object>();
		private static int frame;

		internal static int Frame
		{
			get { return frame; }
		}

		/// <summary>
		/// Runs one frame: Start where due, Update, coroutine steps, then the destroys asked for.
		/// </summary>
		public static void AdvanceFrame()
		{
			frame++;
			List<MonoBehaviour> behaviours = new List<MonoBehaviour>(FindObjects<MonoBehaviour>());
			foreach (MonoBehaviour behaviour in behaviours)
			{
				if (behaviour != null && behaviour.enabled && !behaviour.HasStarted)
				{
					behaviour.HasStarted = true;
					Send(behaviour, "Start");
				}
			}
			foreach (MonoBehaviour behaviour in behaviours)
			{
				if (behaviour != null && behaviour.enabled && behaviour.HasStarted)
					Send(behaviour, "Update");
			}
			foreach (Coroutine coroutine in coroutines.ToArray())
			{
				if (coroutine.Owner == null)
					Finish(coroutine);
				else if (IsReady(coroutine))
					Step(coroutine);
			}
			while (pendingDestroys.Count > 0)
			{
				Object obj = pendingDestroys[0];
				pendingDestroys.RemoveAt(0);
				DestroyNow(obj);
			}
		}

		internal static void Register(GameObject gameObject)
		{
			objects.Add(gameObject);
		}

		internal static T[] FindObjects<T>() where T : Object
		{
			List<T> found = new List<T>();
			foreach (GameObject gameObject in objects.ToArray())
				foreach (Component component in gameObject.Components.ToArray())
					if (component is T && component != null)
						found.Add(component as T);
			return found.ToArray();
		}

		internal static void Wake(Component component)
		{
			MonoBehaviour behaviour = component as MonoBehaviour;
			if ((object)behaviour == null)
				return;
			Send(behaviour, "Awake");
			if (behaviour.enabled)
				Send(behaviour, "OnEnable");
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine coroutine = new Coroutine(owner, routine);
			coroutines.Add(coroutine);
			Step(coroutine);
			return coroutine;
		}

		internal static void ScheduleDestroy(Object obj)
		{
			if (obj != null && !pendingDestroys.Contains(obj))
				pendingDestroys.Add(obj);
		}

		internal static Object Copy(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			GameObject gameObject = original as GameObject;
			if ((object)gameObject == null)
			{
				// Anything but a GameObject, a component included, is copied field by field on its
				// own here; Unity instead clones a component's whole GameObject and returns the
				// matching component of the clone.
				Object copy = original.FieldCopy();
				copy.name = original.name + "(Clone)";
				return copy;
			}

			List<Component> copies = new List<Component>();
			GameObject root = CopyTree(gameObject, copies);
			root.name = gameObject.name + "(Clone)";
			if (place)
			{
				root.transform.position = position;
				root.transform.rotation = rotation;
			}
			foreach (Component component in copies)
				Wake(component);
			return root;
		}

		// Copies the object, its components with their field values, and its children
		private static GameObject CopyTree(GameObject original, List<Component> copies)
		{
			GameObject copy = new GameObject(original.name);
			copy.transform.position = original.transform.position;
			copy.transform.rotation = original.transform.rotation;
			foreach (Component component in original.Components)
			{
				if (component is Transform || component == null)
					continue;
				Component componentCopy = (Component)component.FieldCopy();
				MonoBehaviour behaviour = componentCopy as MonoBehaviour;
				if ((object)behaviour != null)
					behaviour.HasStarted = false;
				copy.Attach(componentCopy);
				copies.Add(componentCopy);
			}
			foreach (Transform child in original.transform.Children)
				CopyTree(child.gameObject, copies).transform.SetParent(copy.transform);
			return copy;
		}

		private static bool IsReady(Coroutine coroutine)
		{
			Coroutine other = coroutine.WaitingOn as Coroutine;
			if (other != null)
				return other.Ended;
			AsyncOperation operation = coroutine.WaitingOn as AsyncOperation;
			if (operation != null)
				return operation.isDone;
			return frame > coroutine.YieldFrame;
		}

		private static void Step(Coroutine coroutine)
		{
			try
			{
				if (coroutine.Routine.MoveNext())
				{
					coroutine.WaitingOn = coroutine.Routine.Current;
					coroutine.YieldFrame = frame;
					return;
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			Finish(coroutine);
		}

		private static void Finish(Coroutine coroutine)
		{
			coroutine.Ended = true;
			coroutines.Remove(coroutine);
		}

		private static void DestroyNow(Object obj)
		{
			if (obj.IsDestroyed)
				return;
			GameObject gameObject = obj as GameObject;
			Component component = obj as Component;
			if ((object)gameObject != null)
			{
				foreach (Transform child in gameObject.transform.Children.ToArray())
					DestroyNow(child.gameObject);
				foreach (Component owned in gameObject.Components.ToArray())
					DestroyNow(owned);
				gameObject.transform.SetParent(null);
				objects.Remove(gameObject);
			}
			else if ((object)component != null)
			{
				MonoBehaviour behaviour = component as MonoBehaviour;
				if ((object)behaviour != null)
				{
					if (behaviour.enabled)
						Send(behaviour, "OnDisable");
					Send(behaviour, "OnDestroy");
				}
				component.gameObject.Components.Remove(component);
			}
			obj.MarkDestroyed();
		}

		// Calls a message method found by name on the type or its base types, at any visibility
		private static void Send(MonoBehaviour behaviour, string message)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type type = behaviour.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
			{
				// Only a parameterless method of that name is called and its return value is
				// dropped, so a Start written as an IEnumerator runs none of its body here, unlike
				// Unity, which runs it as a coroutine.
				MethodInfo method = type.GetMethod(message, flags, null, Type.EmptyTypes, null);
				if (method == null)
					continue;
				try
				{
					method.Invoke(behaviour, null);
				}
				catch (TargetInvocationException e)
				{
					Debug.LogException(e.InnerException);
				}
				return;
			}
		}
	}
}
