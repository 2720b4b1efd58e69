using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UMod.Shared
{
	/// <summary>
	/// A coroutine wrapper that automatically clears the Unity3D coroutine from the scene
	/// </summary>
	public sealed class ModRoutine : MonoBehaviour
	{
		/// <summary>
		/// Starts the routine to execute sequentially when invoked. Useful when running on a separate thread without the
		/// need to actually yield no values.
		/// </summary>
		public static void StartSequential(IEnumerator routine)
		{
			while (routine.MoveNext());
		}

		/// <summary>
		/// Each call creates its own GameObject under a shared parent, and that object is destroyed
		/// when the routine finishes.
		/// </summary>
		public static Coroutine startCoroutine(IEnumerator routine)
		{
			CreateParentIfRequired();
			
			//Create a new game object that will be our 'coroutine runner'
			GameObject go 				= new GameObject(string.Format("Coroutine<{0}>", routine.ToString()));
			go.transform.SetParent(parent.transform);
			
			ModRoutine component		= go.AddComponent<ModRoutine>();
			return component.StartCoroutine(component.StartAutoCoroutine(routine));
		}
		
		IEnumerator StartAutoCoroutine(IEnumerator routine)
		{
			// The wrapper waits for the inner coroutine, so the runner object is destroyed only
			// after the routine finishes.
			yield return StartCoroutine(routine);

			//Core asynchronous routine is now finished, destroy the component
			Destroy(gameObject);
		}
		
		static void CreateParentIfRequired()
		{
			// Unity's overloaded null check also recreates the parent after it has been destroyed,
			// for example by a scene unload.
			if (parent == null)
				parent = new GameObject("UModAsyncRoutine");
		}
		
		static GameObject parent;
	}
}
