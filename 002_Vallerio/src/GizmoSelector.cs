/*
 * Works out which gizmo handle a pointer ray hit and tints that axis. UpdateGizmoAxes picks the X,
 * Y and Z objects of the position, rotation or scale set. FindAxis and GetAxisObject then match a
 * hit object against those selected objects. ProcessPointerHover and ProcessPointerNotHover switch
 * the three shared axis materials between hoverColor and the stored axis colors. UpdateGizmoAxes
 * has to run before any hit lookup, since the selected axes start unset.
 */
using System;
using Vallerio.SpaceMaker;
using UnityEngine;

public class GizmoSelector : InjectorBehaviour
{
    [Serializable]
    private class GizmoParts
    {
        [SerializeField] public GameObject xAxisObject;
        [SerializeField] public GameObject yAxisObject;
        [SerializeField] public GameObject zAxisObject;
        [SerializeField] public GameObject centerObject;
    }

    [SerializeField] private GizmoParts positionParts;
    [SerializeField] private GizmoParts rotationParts;
    [SerializeField] private GizmoParts scaleParts;

    /// <summary>
    /// Filled only by UpdateGizmoAxes and read by every hit lookup below.
    /// </summary>
    [SerializeField] [DisplayWithoutEdit] private GameObject xSelectedAxis;
    [SerializeField] [DisplayWithoutEdit] private GameObject ySelectedAxis;
    [SerializeField] [DisplayWithoutEdit] private GameObject zSelectedAxis;

    [SerializeField] private Material xAxisMaterial;
    [SerializeField] private Material yAxisMaterial;
    [SerializeField] private Material zAxisMaterial;

    /// <summary>
    /// Default colors written back into the shared axis materials whenever hover ends or the
    /// component is created or destroyed.
    /// </summary>
    [SerializeField] [DisplayWithoutEdit] private Color xAxisColor = Color.red;
    [SerializeField] [DisplayWithoutEdit] private Color yAxisColor = Color.green;
    [SerializeField] [DisplayWithoutEdit] private Color zAxisColor = Color.blue;

    [SerializeField] [ColorHtmlProperty] private Color hoverColor;
    [SerializeField] private LayerMask layerMaskForGizmo;
    public GameObject XSelectedAxis => xSelectedAxis;
    public GameObject YSelectedAxis => ySelectedAxis;
    public GameObject ZSelectedAxis => zSelectedAxis;

    /// <summary>
    /// Resetting in Awake and OnDestroy restores the colors in the material assets, which a hover
    /// tint would otherwise leave changed.
    /// </summary>
    void Awake()
    {
        ResetForAxisMaterials();
    }

    void OnDestroy() {
        ResetForAxisMaterials();
    }

    public void UpdateGizmoAxes(GizmoType type)
    {
        // A type outside these three cases keeps the previous selection.
        switch (type)
        {
            case GizmoType.Position:
                {
                    xSelectedAxis = positionParts.xAxisObject;
                    ySelectedAxis = positionParts.yAxisObject;
                    zSelectedAxis = positionParts.zAxisObject;
                    break;
                }
            case GizmoType.Rotation:
                {
                    xSelectedAxis = rotationParts.xAxisObject;
                    ySelectedAxis = rotationParts.yAxisObject;
                    zSelectedAxis = rotationParts.zAxisObject;
                    break;
                }
            case GizmoType.Scale:
                {
                    xSelectedAxis = scaleParts.xAxisObject;
                    ySelectedAxis = scaleParts.yAxisObject;
                    zSelectedAxis = scaleParts.zAxisObject;
                    break;
                }
        }
    }

    public void ProcessPointerHover(GameObject hitObject)
    {
        // Because FindAxis falls back to X, a hit that is not under the Y or Z object tints the X
        // material.
        switch (FindAxis(hitObject))
        {
            case GizmoAxis.X_AXIS:
                {
                    xAxisMaterial.color = hoverColor;
                    break;
                }
            case GizmoAxis.Y_AXIS:
                {
                    yAxisMaterial.color = hoverColor;
                    break;
                }
            case GizmoAxis.Z_AXIS:
                {
                    zAxisMaterial.color = hoverColor;
                    break;
                }
        }
    }

    public void ProcessPointerNotHover()
    {
        ResetForAxisMaterials();
    }
    public GizmoAxis FindAxis(GameObject hitObject)
    {
        // Y is tested before Z and everything else maps to X, so an object under neither the
        // selected Y nor the selected Z counts as the X axis.
        if (hitObject.transform.FindInParent(ySelectedAxis) || hitObject.transform.gameObject == ySelectedAxis) return GizmoAxis.Y_AXIS;
        if (hitObject.transform.FindInParent(zSelectedAxis) || hitObject.transform.gameObject == zSelectedAxis) return GizmoAxis.Z_AXIS;
        return GizmoAxis.X_AXIS;
    }

    /// <summary>
    /// Unlike FindAxis, this checks only FindInParent and not direct equality with the axis object.
    /// </summary>
    public GameObject GetAxisObject(GameObject hitObject)
    {
        if (hitObject.transform.FindInParent(ySelectedAxis))
            return ySelectedAxis;

        if (hitObject.transform.FindInParent(zSelectedAxis))
            return zSelectedAxis;

        return xSelectedAxis;
    }
    
    /// <summary>
    /// partName is looked up with Transform.Find under the resolved axis object; if no such child
    /// exists, Find returns null and reading gameObject throws.
    /// </summary>
    public GameObject GetAxisObjectPart(GameObject hitObject, string partName)
    {
        return GetAxisObject(hitObject).transform.Find(partName).gameObject;
    }

    private void ResetForAxisMaterials()
    {
        xAxisMaterial.color = xAxisColor;
        yAxisMaterial.color = yAxisColor;
        zAxisMaterial.color = zAxisColor;
    }
}
