/*
 * Spins the progress image about its z axis at 100 degrees per second, whatever the frame rate.
 */
using UnityEngine;
using UnityEngine.UI;

public class PreviewStateView : MonoBehaviour
{
    [SerializeField] Image progressImage;

    void Update()
    {
        RotateImage();
    }

    void RotateImage()
    {
        progressImage.transform.Rotate(Vector3.forward * 100 * Time.deltaTime);
    }
}
