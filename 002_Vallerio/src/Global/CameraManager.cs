using UnityEngine;

/// <summary>
/// The scene camera's manager. Its cursor sits on the surface under the mouse pointer, facing
/// into it, so the tags placed with it stand off the surface.
/// </summary>
public class CameraManager : MonoBehaviour
{
    public GameObject cursor;

    private void Update()
    {
        var cam = GetComponent<Camera>();
        if (cam == null)
        {
            cam = Camera.main;
        }

        if (Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out var hit))
        {
            cursor.transform.position = hit.point;
            cursor.transform.rotation = Quaternion.LookRotation(-hit.normal);
        }
    }
}
