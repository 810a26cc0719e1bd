/*
 * Contract for creating a GameObject from a prefab, given a caller-chosen index.
 */
using UnityEngine;

public interface IRandomIndexSpawner
{
    GameObject SpawnFromIndex(UnityEngine.Object prefab, int index);
}
