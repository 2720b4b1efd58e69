using System;
using UnityEngine;
using UMod.Interface.Runtime;

namespace UMod.Interface
{
    /// <summary>
    /// A serializable reference for a Prefab type, probably only useful for GameObjects, declare these in your scripts to use the prefab path for loading
    /// </summary>
    public class PrefabReference<T> : ModScript
        where T : UnityEngine.Object
    {
        // The backing prefab
        [SerializeField]
        private T prefab = null;

        // Linked name
        private string linkName = "undefined";

        /// <summary>
        /// Returns the prefab instance
        /// </summary>
        public T Prefab
        {
            // Loads through ModAssets on first access when no prefab was assigned, and keeps the
            // result for later calls.
            get
            {
                return Load();
            }
        }

        /// <summary>
        /// Instantiate the prefab at it's source location and rotation
        /// </summary>
        /// <returns></returns>
        public T Instantiate()
        {
            // Goes by the name of the assigned prefab, so the assets service must know an asset
            // of that name.
            OnValidate();
            return ModAssets.Instantiate<T>(linkName);
        }

        /// <summary>
        /// Instantiate the prefab at a position and location
        /// </summary>
        /// <param name="position"></param>
        /// <param name="rotation"></param>
        /// <returns></returns>
        public T Instantiate(Vector3 position, Quaternion rotation)
        {
            // Uses the same name lookup as the parameterless overload but places the instance at
            // the given pose.
            OnValidate();
            return ModAssets.Instantiate<T>(linkName, position, rotation);
        }

        /// <summary>
        /// Empty Awake, to keep Unity from trying to call mods attempted Awake
        /// (MonoBehaviour deriving mods call Awake in their behaviour)
        /// </summary>
        void Awake()
        {
            
        }

        // If a prefab value has been supplied, resolve the name
        private void OnValidate()
        {
            // Runs before each instantiate, since this plain class gets no editor call and linkName
            // is not marked for serialization.
            if (prefab != null)
            {
                linkName = prefab.name;
            }
        }

        // call the link asset
        private T Load()
        {
            // If we have no prefab, load one and return it
            if (prefab == null)
            {
                // If no prefab is found the field stays null, and the lookup repeats on the next
                // access.
                prefab = ModAssets.Load<T>(linkName);
            }

            // return it
            return prefab;
        }
    }
}
