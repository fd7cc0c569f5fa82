// Stand-in for the EZ Pooling plug-in: Spawn copies the prefab into the scene (nothing is despawned,
// so there is nothing to reuse).
using UnityEngine;

namespace EZ_Pooling
{
    public static class EZ_PoolManager
    {
        public static Transform Spawn(Transform prefab, Vector3 position, Quaternion rotation)
        {
            return Object.Instantiate(prefab, position, rotation);
        }
    }
}
