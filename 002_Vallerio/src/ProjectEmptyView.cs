/*
 * An empty MonoBehaviour whose Start and Update do nothing.
 */
using UnityEngine;

public class ProjectEmptyView : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
