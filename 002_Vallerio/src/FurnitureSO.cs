/*
 * Asset listing furniture prefabs by index; GetObejct logs every request and returns null for an
 * index past the end.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Furniture", menuName = "ScriptableObjects/FurnitureSO", order = 1)]
public class FurnitureSO : ScriptableObject
{
    [SerializeField]
    private List<GameObject> furniturePerfabs;

    public int GetObjectCount => furniturePerfabs.Count;

    public GameObject GetObejct(int index)
    {
        Debug.LogWarning($"index : {index},  furniturePerfabs.Count: {furniturePerfabs.Count}");
        
        // A negative index passes this check, and the list indexer then throws
        // ArgumentOutOfRangeException.
        if (index > furniturePerfabs.Count - 1)
		{
            return null;
        }

        return furniturePerfabs[index];
    }
}
