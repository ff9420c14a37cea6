// Stand-in for PathologicalGames' PoolManager and SpawnPool (pooling of real clones).
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

    public class SpawnPoolsDict
    {
        readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

        public SpawnPool this[string poolName]
        {
            get
            {
                if (!pools.TryGetValue(poolName, out SpawnPool pool) || pool == null)
                {
                    pool = new GameObject(poolName).AddComponent<SpawnPool>();
                    pool.poolName = poolName;
                    pools[poolName] = pool;
                }
                return pool;
            }
        }
    }

    public class SpawnPool : MonoBehaviour
    {
        public string poolName = "";
        readonly Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform>();
        readonly HashSet<Transform> despawned = new HashSet<Transform>();

        public Transform Spawn(Transform prefab) => Spawn(prefab, null);
        public Transform Spawn(GameObject prefab) => Spawn(prefab.transform, null);

        public Transform Spawn(Transform prefab, Transform parent)
        {
            Transform inst = null;
            foreach (Transform t in despawned)
                if (t != null && prefabOf[t] == prefab) { inst = t; break; }
            if (inst != null) despawned.Remove(inst);
            else
            {
                inst = Object.Instantiate(prefab);
                prefabOf[inst] = prefab;
            }
            inst.SetParent(parent != null ? parent : transform, false);
            inst.gameObject.SetActive(true);
            return inst;
        }

        public void Despawn(Transform instance) => Despawn(instance, null);

        public void Despawn(Transform instance, Transform parent)
        {
            if (instance == null || !prefabOf.ContainsKey(instance) || !despawned.Add(instance)) return;
            instance.gameObject.SetActive(false);
            instance.SetParent(parent != null ? parent : transform, false);
        }

        public bool isDespawned(Transform instance) => instance == null || !prefabOf.ContainsKey(instance) || despawned.Contains(instance);
    }
}
