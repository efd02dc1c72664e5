/*
 * Points this object's Canvas at the camera on the object tagged 360Camera.
 */
using UnityEngine;

// 인게임에 에셋 붙일 때
public class TwoDimensionalAsset : MonoBehaviour
{
    public void Config()
    {
        GetComponent<Canvas>().worldCamera = GameObject.FindGameObjectWithTag("360Camera").GetComponent<Camera>();
    }
}
