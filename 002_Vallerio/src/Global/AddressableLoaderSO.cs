using UnityEngine;

/// <summary>
/// Asset that the dashboard scene holds for loading Addressables; the scene keeps only the
/// reference, nothing is called on it.
/// </summary>
[CreateAssetMenu(fileName = "AddressableLoaderSO", menuName = "ScriptableObjects/AddressableLoaderSO")]
public class AddressableLoaderSO : ScriptableObject
{
}
