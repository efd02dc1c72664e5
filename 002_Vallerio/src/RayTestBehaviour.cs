/*
 * Draws Scene-view gizmos to check RaycastUtil against a target. In contact mode it builds a box
 * from the target, casts a segment from rayOrigin through it, and marks both endpoints, the line
 * and each contact, coloured by axis. Otherwise it marks the target's X-axis oriented plane
 * points, coloured by index.
 */
using Vallerio.SpaceMaker;
using System.Linq;
using UnityEngine;

public class RayTestBehaviour : MonoBehaviour
{
    private const float Radius = 0.1f;

    [SerializeField]
    private Transform rayOrigin;
    [SerializeField]
    private Transform target;
    [SerializeField]
    private bool isVisiableContact = true;

    private void OnDrawGizmos()
    {
        // Unity's bool conversion also treats destroyed Transforms as missing.
        if (!rayOrigin || !target) return;

        if (isVisiableContact)
        {
            // Bounds takes a size, so the box matches the target's world scale centred on it, and
            // rotation is ignored.
            var aabb = new Bounds(target.position, target.lossyScale);
            var p1 = rayOrigin.position;
            // The end point lies 2 units past the target's centre, along the direction from origin
            // to target, so the segment reaches beyond the centre toward the far face.
            var p2 = target.position + (target.position - rayOrigin.position).normalized * 2f;
            var contactInfos = RaycastUtil.RaycastAllToAABB(ref p1, ref p2, ref aabb);

            Gizmos.color = Color.cyan;
            Gizmos.DrawSphere(p1, Radius);

            Gizmos.color = Color.white;
            Gizmos.DrawSphere(p2, Radius);
            Gizmos.color = Color.magenta;
            Gizmos.DrawLine(p1, p2);
            foreach (var info in contactInfos)
            {
                Gizmos.color = RaycastUtil.ToColor(info.axis);
                Gizmos.DrawSphere(info.pos, Radius);
            }
        }
        else
        {
            // The index of each point picks its colour.
            foreach (var contact in RaycastUtil.OrientedPlanePoints(target, GizmoAxis.X_AXIS).points.Select((p, i) => (p, i)))
            {
                Gizmos.color = RaycastUtil.ToColor(contact.i);
                Gizmos.DrawSphere(contact.p, Radius);
            }
        }
    }

}
