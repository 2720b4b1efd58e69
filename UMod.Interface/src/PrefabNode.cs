using System;
using UnityEngine;

namespace UMod.Interface
{
    /// <summary>
    /// A node prepared to share GameObject data after a bundle load is complete
    /// </summary>
    [Serializable]
    public sealed class PrefabNode : CommonNode<GameObject>
    {
        /// <summary>
        /// If this method is invoked, it will perform the following:
        /// 1) Instantiate the prefab at this node's location
        /// 2) Destroy this script (for optimization)
        /// </summary>
        /// <param name="value"></param>
        public override void OnLinkAsset(GameObject value)
        {
            // We don't need to do much, just instantiate
            Instantiate(
                value,
                this.transform.position,
                this.transform.rotation);

            // Destroy us after
            Destroy(gameObject);
        }
    }
}
