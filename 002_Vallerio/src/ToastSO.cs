/*
 * Asset holding the toast prefabs for project creation, errors, saving and a set start point.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ToastSO", menuName = "ScriptableObjects/ToastSO", order = 10)]
public class ToastSO : ScriptableObject
{
    public GameObject projectCreated;
    public GameObject error;
    public GameObject save;
    public GameObject successSetStartPoint;
}
