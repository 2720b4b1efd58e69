/*
 * Fixes PrefabReference to GameObject, so loads and instantiations return GameObjects.
 */
using UnityEngine;

namespace UMod.Interface
{
    public sealed class PrefabGoReference : PrefabReference<GameObject>
    {
        
    }
}
