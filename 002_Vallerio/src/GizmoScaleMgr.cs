/*
 * Enlarges the parent transform by a relative factor and shrinks this transform in step, so that
 * this object's world size stays unchanged. ScaleReset restores both default scales.
 */
using Vallerio.SpaceMaker;
using UnityEngine;

public class GizmoScaleMgr : MonoBehaviour
{
    [SerializeField]
    private Vector3 originDefaultSclae = new Vector3(0.25f, 0.25f, 0.25f);
    [SerializeField]
    private Vector3 parentDefaultSclae = new Vector3(0.5f, 0.5f, 0.5f);

    public void ScaleUpdate(Vector3 scalar)
    {
        // The scalar is taken relative to the default, so the parent ends at default * (1 +
        // scalar).
        scalar.Scale(parentDefaultSclae);
        transform.parent.localScale = parentDefaultSclae + scalar;

        var scale = transform.parent.localScale;
        // Each axis is parentDefault / parentScale * originDefault, so parent times child stays
        // parentDefault * originDefault. For example, scalar (1,1,1) gives the parent 1 and the
        // child 0.5 / 1 * 0.25 = 0.125, the same product as at rest (0.5 * 0.25).
        Vector3 newScale = new Vector3(parentDefaultSclae.x / scale.x * originDefaultSclae.x, parentDefaultSclae.y / scale.y * originDefaultSclae.y, parentDefaultSclae.z / scale.z * originDefaultSclae.z);
        transform.localScale = newScale;
    }

    public void ScaleReset()
    {
        transform.parent.localScale = parentDefaultSclae;
        transform.localScale = originDefaultSclae;
    }
}
