/*
 * Draws a wireframe outline around the object's BoxCollider. Awake creates a child container
 * object tagged with ExportIgnore. DrawBoundingBox adds six LineRenderer children under that
 * container: two rectangles and four vertical edges, all pushed outward by a margin.
 * UpdateBoxOutline rebuilds the outline by running HideBoundingBox and then DrawBoundingBox. Awake
 * must run first, and the object needs a BoxCollider.
 */
using UnityEngine;
using Vallerio.SpaceMaker.Authoring;
using Transform = UnityEngine.Transform;

public class BoundingBox : MonoBehaviour
{
    [field:SerializeField]
    public GameObject boxObject { get; private set; }

    [SerializeField]
    private float lineWidth = 0.02f;
    [SerializeField]
    private float margin = 0.02f;

    private Material mat;
    private BoxCollider boxCollider;

    private string MATERIAL_PATH = "BoundingBoxMat";
    private const string BOX_SUFFIX = "_Box";

    public void Awake()
    {
        mat = Resources.Load(MATERIAL_PATH) as Material;
        boxCollider = GetComponent<BoxCollider>();
        // A container assigned in the inspector is discarded, so the container is always one built
        // at runtime.
        if (boxObject != null)
        {
            Destroy(boxObject);
        }
        boxObject = new GameObject(gameObject.name + BOX_SUFFIX);
        boxObject.transform.SetParent(transform);
        boxObject.AddComponent<ExportIgnore>();// export될 객체와 분리
    }

    /// <summary>
    /// Each call only adds new line objects and never removes old ones, so calling it twice without
    /// HideBoundingBox stacks duplicate lines.
    /// </summary>
    public void DrawBoundingBox()
    {
        Transform t = boxCollider.transform;
        // Min and max are the collider's local corners. A centered collider of size (2,2,2) gives
        // min (-1,-1,-1) and max (1,1,1).
        Vector3 min = boxCollider.center - boxCollider.size * 0.5f;
        Vector3 max = boxCollider.center + boxCollider.size * 0.5f;

        // Corners a–d lie on the min.x face and e–h on the max.x face. Each corner is pushed
        // outward by margin along its own axes before the world transform. For example, h becomes
        // local (1.02,1.02,1.02), so the margin scales with the object's scale.
        Vector3 a = t.TransformPoint(new Vector3(min.x, min.y, max.z) + new Vector3(-1, -1, 1) * margin);
        Vector3 b = t.TransformPoint(new Vector3(min.x, min.y, min.z) + new Vector3(-1, -1, -1) * margin);
        Vector3 c = t.TransformPoint(new Vector3(min.x, max.y, min.z) + new Vector3(-1, 1, -1) * margin);
        Vector3 d = t.TransformPoint(new Vector3(min.x, max.y, max.z) + new Vector3(-1, 1, 1) * margin);

        Vector3 e = t.TransformPoint(new Vector3(max.x, min.y, min.z) + new Vector3(1, -1, -1) * margin);
        Vector3 f = t.TransformPoint(new Vector3(max.x, min.y, max.z) + new Vector3(1, -1, 1) * margin);
        Vector3 g = t.TransformPoint(new Vector3(max.x, max.y, min.z) + new Vector3(1, 1, -1) * margin);
        Vector3 h = t.TransformPoint(new Vector3(max.x, max.y, max.z) + new Vector3(1, 1, 1) * margin);

        // The loop b,a,f,e,b closes the min.y rectangle. The loop c,d,h,g,c closes the max.y
        // rectangle, and the four pairs below join matching corners.
        Vector3[] vertices_bottom = new Vector3[] { b, a, f, e, b };
        DrawLine(vertices_bottom, boxObject.transform);

        Vector3[] vertices_top = new Vector3[] { c, d, h, g, c };
        DrawLine(vertices_top, boxObject.transform);

        DrawLine(new Vector3[] { b, c }, boxObject.transform);
        DrawLine(new Vector3[] { a, d }, boxObject.transform);
        DrawLine(new Vector3[] { e, g }, boxObject.transform);
        DrawLine(new Vector3[] { f, h }, boxObject.transform);

        foreach (Transform transform in boxObject.transform)
        {
            transform.gameObject.layer = 6;
        }
    }
    private LineRenderer DrawLine(Vector3[] vertices, Transform parent)
    {
        GameObject go = new GameObject("Line");
        go.transform.SetParent(parent);
        LineRenderer lineRenderer = go.AddComponent<LineRenderer>();

        // The positions are world points from TransformPoint, so the line does not follow the
        // object after drawing until it is redrawn.
        lineRenderer.material = mat;
        lineRenderer.startWidth = lineRenderer.endWidth = lineWidth;
        lineRenderer.positionCount = vertices.Length;
        lineRenderer.SetPositions(vertices);
        return lineRenderer;
    }
    public void HideBoundingBox()
    {
        boxObject.transform.DestroyAllChildren();
    }

    public void UpdateBoxOutline()
    {
        // The check returns early when Awake has not created the container yet or the container
        // was destroyed.
        if (!boxObject)
        {
            return;
        }

        HideBoundingBox();
        DrawBoundingBox();
    }
}
