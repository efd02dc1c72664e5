/*
 * Converts screen points to world points; the mouse variant uses the main camera and sets z to 0.
 */
using UnityEngine;

public class GetUtils : MonoBehaviour
{
    public static Vector3 GetMouseWorldPosition()
    {
        Vector3 mousePos = GetMouseWorldPositionWithZ(Input.mousePosition, Camera.main);
        mousePos.z = 0f;

        return mousePos;
    }

    public static Vector3 GetMouseWorldPositionWithZ(Vector3 screenPosition, Camera worldCamera)
    {
        // Depth is the negated camera z, e.g. 10 for a camera at z = -10.
        var newScreenPosition = screenPosition + new Vector3(0, 0, worldCamera.transform.position.z * -1);
        return worldCamera.ScreenToWorldPoint(newScreenPosition);
    }
}
