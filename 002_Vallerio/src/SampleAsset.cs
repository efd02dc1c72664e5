/*
 * Sets up a placed asset on Awake. It wires animation, bounding box, explorer and attribute
 * components into the state machine, hooks up a canvas and video tracker when present, and places
 * the asset in front of the main camera.
 */
using Vallerio.SpaceMaker;
using Vallerio.SpaceMaker.Authoring;
using Vallerio.SpaceMaker.Graphics;
using SpaceMakerExtensions;
using UnityEngine;
using UnityEngine.Rendering;

public class SampleAsset : MonoBehaviour
{
    [SerializeField]
    private AnimationCurveSO curveSO = default;
    
    [SerializeField]
    private AssetDecoratorSO assetDecoratorSO = default;

    [SerializeField]
    private AssetStateMachine assetStateMachine = default;

    private Camera mainCamera;
    private float maxDistance = 10f;

    private const string LAYER_STRUCTURE = "structure";
    private const string LAYER_GROUND = "ground";
    
    private void Awake()
    {
        mainCamera = FindObjectOfType<VallerioXR.Extension.SmoothCameraManager>().GetComponent<Camera>();

        var animation = GetComponent<PlacedAssetAnimation>();
        if (animation != null)
        {
            animation.SetCurveSO(curveSO);
        }

        // These components are added if missing, so the state machine always receives non-null
        // parts.
        var boundingBox = CompoenntExtensions.GetOrAddComponent<BoundingBox>(this);
        var explorerAsset = CompoenntExtensions.GetOrAddComponent<ExplorerAsset>(this);
        var attributeGroup = CompoenntExtensions.GetOrAddComponent<AssetAttributeGroup>(this);

        assetStateMachine.SetComponents(boundingBox, attributeGroup, explorerAsset);

        if (TryGetComponent<Canvas>(out var canvas))
        {
            canvas.worldCamera = mainCamera;
            // Only canvas-based assets get a video URL tracker.
            ConfigVideoURLTracker();
        }

        SetPositionAndRotationAsMainCamera();
    }

    private void SetPositionAndRotationAsMainCamera()
    {
        var isUI = GetComponent<UnityEngine.RectTransform>() != null;
        var layerMask = LayerMask.GetMask(LAYER_STRUCTURE, LAYER_GROUND);
        // The extents are half the collider's height and do not depend on position, so they are
        // valid before the asset is moved.
        var halfHeight = GetComponent<Collider>().bounds.extents.y;

        // Only the camera's yaw is copied. Non-UI assets turn an extra 180 degrees.
        transform.rotation = Quaternion.Euler(0, mainCamera.transform.eulerAngles.y + (isUI ? 0 : 180), 0);
        // The ray hits only the structure and ground layers, up to 10 units away.
        if (Physics.Raycast(mainCamera.transform.position, mainCamera.transform.forward, out var hit, maxDistance, layerMask))
        {
            transform.position = hit.point + halfHeight * Vector3.up;
        }
        else
        {
            // On a miss, a camera at (0,1.6,0) looking along +z puts the asset at (0,1.6,10),
            // raised by half its height.
            transform.position = mainCamera.transform.position + mainCamera.transform.forward * maxDistance + halfHeight * Vector3.up;
        }
    }

    private void ConfigVideoURLTracker()
    {
        var videoViewer = GetComponentInChildren<RawImageGraphics>();
        var videoURLTracker = CompoenntExtensions.GetOrAddComponent<VideoURLTracker>(videoViewer);

        // The video URL property is registered as visible on the tracker attached to the
        // RawImageGraphics child.
        videoURLTracker.AddPropertyItem(new PropertyVisibility(PropertyItemType.VideoURL, VisibilityState.Show));
    }
}
