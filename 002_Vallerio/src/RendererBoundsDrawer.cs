/*
 * Draws a magenta wire box in the Scene view around the world-space bounds of each direct child of
 * go that has a MeshRenderer.
 */
using UnityEngine;

public class RendererBoundsDrawer : MonoBehaviour
{
    [SerializeField]
    private GameObject go;

    public void OnDrawGizmos()
    {
        if (!go) return;
        
        foreach (Transform c in go.transform)
        {
            var mr = c.GetComponent<MeshRenderer>();
            if (mr != null)
            {
                var bounds = mr.bounds;

                Gizmos.matrix = Matrix4x4.identity;
                Gizmos.color = Color.magenta;
                Gizmos.DrawWireCube(bounds.center, bounds.extents * 2);
            }
        }
    }
}
