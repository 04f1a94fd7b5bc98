using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Handles loading. Objects added to a partition are parented under that partition's object.
/// </summary>
public class SceneManager : MonoSingletonAuto<SceneManager>
{
    private Dictionary<PartitionID, Transform> partitions = new Dictionary<PartitionID, Transform>();

    public static void AddToPartition(GameObject go, PartitionID partitionID)
    {
        Transform partition;
        if (!Instance.partitions.TryGetValue(partitionID, out partition))
        {
            partition = new GameObject(partitionID.ToString()).transform;
            partition.parent = Instance.transform;
            Instance.partitions.Add(partitionID, partition);
        }
        go.transform.parent = partition;
    }
}
