using System;
using UnityEngine;

namespace UMod.Interface
{
    /// <summary>
    /// A node prepared to share material data after a bundle load is complete
    /// </summary>
    [Serializable]
    public sealed class MaterialNode : CommonNode<Material>
    {

        /// <summary>
        /// If this method is invoked, it will perform the following:
        /// 1) Set the renderer's material to the passed material value
        /// 2) Destroy this script (for optimization)
        /// </summary>
        /// <param name="value"></param>
        public override void OnLinkAsset(Material value)
        {
            // Set the material
            var rd = 
                GetComponent<Renderer>();

            // pass data
            if (rd != null)
            {
                // Pass
                rd.material = value;
            }
            
            // delete me
            Destroy(this);
        }
    }
}
