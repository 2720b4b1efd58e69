using System;
using UnityEngine;

namespace UMod.Interface
{
    /// <summary>
    /// A generic node with construction event and an OnLinkAsset method, these nodes are used for send/receive
    /// data to other types after a bundle load is complete
    /// </summary>
    [Serializable, 
        Shared.ModDontCompile]
    public abstract class CommonNode<T> : MonoBehaviour where T : class
    {
        // Raised with the node and its link name when a node awakes
        public static Action<CommonNode<T>, string> onNodeCreated;

        /// <summary>
        /// When a node is Awake, the event onNodeCreated will be invoked
        /// </summary>
        private void Awake()
        {
            // don't do this in editor
            if (Application.isPlaying)
            {
                // Fire event
                Shared.ModEvent.Invoke(
                    onNodeCreated, this, nodeLink);
            }
        }

        /// <summary>
        /// Subclasses must implement this method to specify how data should
        /// be propagated from the node
        /// </summary>
        /// <param name="value">The data</param>
        public abstract void OnLinkAsset(T value);

        /// <summary>
        /// The linked name of the object, used for identifying the source of the node data
        /// </summary>
        public string nodeLink = "";
    }
}
