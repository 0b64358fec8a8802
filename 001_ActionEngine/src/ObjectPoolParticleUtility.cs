using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays particle effects taken from ObjectPool.Default by name. An effect goes back to the pool
/// once none of its particle systems is alive any more, or when StopParticles stops it.
/// </summary>
public static class ObjectPoolParticleUtility
{
    private static readonly Dictionary<string, List<GameObject>> playing_ = new Dictionary<string, List<GameObject>>();

    /// <summary>
    /// Null when the pool has no such effect. Without a rotation the instance keeps its own.
    /// </summary>
    public static GameObject PlayParticleSystem(string name, Vector3 position, Quaternion? rotation = null)
    {
        var pool = ObjectPool.Default;
        if (pool == null)
        {
            return null;
        }

        var go = pool.GetObjectForType(name);
        if (go == null)
        {
            return null;
        }

        go.transform.position = position;
        if (rotation.HasValue)
        {
            go.transform.rotation = rotation.Value;
        }

        var systems = go.GetComponentsInChildren<ParticleSystem>(true);
        for (int i = 0; i < systems.Length; ++i)
        {
            systems[i].Play(false);
        }

        List<GameObject> list;
        if (!playing_.TryGetValue(name, out list))
        {
            list = new List<GameObject>();
            playing_.Add(name, list);
        }
        list.Add(go);

        pool.StartCoroutine(PoolWhenFinished(pool, name, go, systems));
        return go;
    }

    /// <summary>
    /// Stops every playing effect of that name and gives it back to the pool.
    /// </summary>
    public static void StopParticles(string name)
    {
        List<GameObject> list;
        if (!playing_.TryGetValue(name, out list))
        {
            return;
        }

        var stopped = list.ToArray();
        list.Clear();
        var pool = ObjectPool.Default;
        for (int i = 0; i < stopped.Length; ++i)
        {
            var go = stopped[i];
            if (go == null)
            {
                continue;
            }
            var systems = go.GetComponentsInChildren<ParticleSystem>(true);
            for (int j = 0; j < systems.Length; ++j)
            {
                systems[j].Stop(false);
            }
            if (pool != null)
            {
                pool.PoolObject(go);
            }
        }
    }

    private static IEnumerator PoolWhenFinished(ObjectPool pool, string name, GameObject go, ParticleSystem[] systems)
    {
        while (true)
        {
            yield return null;

            List<GameObject> list;
            // StopParticles has already given it back.
            if (go == null || !playing_.TryGetValue(name, out list) || !list.Contains(go))
            {
                yield break;
            }

            if (!IsAnyAlive(systems))
            {
                list.Remove(go);
                pool.PoolObject(go);
                yield break;
            }
        }
    }

    private static bool IsAnyAlive(ParticleSystem[] systems)
    {
        for (int i = 0; i < systems.Length; ++i)
        {
            if (systems[i] != null && systems[i].IsAlive(false))
            {
                return true;
            }
        }
        return false;
    }
}
