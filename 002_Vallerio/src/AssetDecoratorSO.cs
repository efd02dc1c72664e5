/*
 * Turns a loaded asset GameObject into an editable placed asset by adding colliders, state
 * machines, export markers and property trackers, and builds the layer roots that hold such
 * assets. The main path is AssetComponentDecoration. It maps the metadata category to an
 * AssetType, adds a collider, picks a state machine, and adds trackers whose property lists depend
 * on that type. Last, it fires the attribute group's update event.
 * PlacedLayerRootComponentDecoration stores the layer transform that AddColliderAroundChildren
 * later uses as a temporary parent. SetMainCamera must be called before placement or 2D
 * decoration, because both read the stored camera.
 */
using System.Collections.Generic;
using System.Linq;
using ContentStudio;
using Vallerio.SpaceMaker;
using Vallerio.SpaceMaker.Authoring;
using Vallerio.SpaceMaker.Graphics;
using SpaceMakerExtensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using RectTransform = UnityEngine.RectTransform;
using Transform = UnityEngine.Transform;

/// <summary>
/// The object lives as a project asset, so its runtime fields, including the cached camera and
/// layer, are shared by every caller that references the same asset.
/// </summary>
[CreateAssetMenu(fileName = "AssetDecoratorSO", menuName = "ScriptableObjects/AssetDecoratorSO", order = 1)]
public class AssetDecoratorSO : ScriptableObject
{
    /// <summary>
    /// Layer index written only to the decorated asset's root GameObject; children keep their own
    /// layers.
    /// </summary>
    [SerializeField] private Layers objectLayer;
    /// <summary>
    /// Prefab instantiated under interior frames that have no ImageExporter inside a direct-child
    /// Canvas.
    /// </summary>
    [SerializeField] private GameObject imageExporter;
    /// <summary>
    /// Curve set handed to each PlacedAssetAnimation when its tracker is added.
    /// </summary>
    [SerializeField] private AnimationCurveSO animationCurveSO;

    /// <summary>
    /// Set through SetMainCamera; used for the placement raycast and as the worldCamera of RawImage
    /// and Text canvases.
    /// </summary>
    private Camera mainCamera;
    public Camera MainCamera => mainCamera;
    
    /// <summary>
    /// Only hits on these two layers decide where a newly placed asset lands.
    /// </summary>
    private const string LAYER_STRUCTURE = "structure";
    private const string LAYER_GROUND = "ground";

    /// <summary>
    /// Transform of the most recently decorated placed-asset layer root; models are parented here
    /// temporarily while their bounds are measured.
    /// </summary>
    private Transform placedAssetLayer;

    public void SetMainCamera(Camera mainCamera)
    {
        this.mainCamera = mainCamera;
    }
    
    /// <summary>
    /// Order matters here. The collider comes first. The state machine must exist before
    /// SetComponents and before animation trackers fetch it with GetComponent. PlacedAsset must be
    /// set up before AddStyle3DTracker reads it. Most parts use GetOrAddComponent, so a repeat call
    /// reuses them. On each call, however, AnimationTracker components and the 3D BoxCollider are
    /// added anew. Returns the same GameObject.
    /// </summary>
    public GameObject AssetComponentDecoration(GameObject assetGO, AddressableResourceMetaSO metaSO, PlacedAssetMeta assetMeta, bool isSavedAsset)
    {
        // The metadata name is applied first; for unsaved assets it is replaced below by the state
        // machine's unique name.
        assetGO.name = assetMeta.itemName;
        assetGO.layer = (int)objectLayer;

        AddBoxCollider(assetGO, assetMeta);

        var boundingBox = assetGO.GetOrAddComponent<BoundingBox>();
        var explorerAsset = assetGO.GetOrAddComponent<ExplorerAsset>();
        var attributeGroup = assetGO.GetOrAddComponent<AssetAttributeGroup>();

        var assetType = GetExportType(assetMeta.category);
        var stateMachine = AddStateMachine(assetGO, assetType);
        // Saved assets keep their stored name; only new ones are renamed.
        if (!isSavedAsset)
        {
            assetGO.name = stateMachine.GetUniqueObjectNameFromParent(null);
        }

        stateMachine.SetComponents(boundingBox, attributeGroup, explorerAsset);

        // Categories outside GetExportType's mapping give null, so such assets get no ExportHelper
        // type and take the generic tracker paths.
        if (assetType != null)
        {
            assetGO.GetOrAddComponent<ExportHelper>().SetAssetType((AssetType)assetType);

            stateMachine.SetAssetType((AssetType)assetType);
            switch (assetType)
            {
                // Direct-child Canvases are searched in order, and the first ImageExporter found
                // stops the search. Only if none exists is the prefab instantiated, directly under
                // the asset root rather than under a Canvas.
                case AssetType.InteriorFrame:
                    ImageExporter exporter = null;
                    foreach (var canvas in assetGO.transform.GetComponentsInDirectChildren<Canvas>(includeInactive: true))
                    {
                        exporter = canvas.transform.GetComponentsInDirectChildren<ImageExporter>(includeInactive: true).FirstOrDefault();
                        if (exporter != null) { break; }
                    }

                    if (exporter == null)
                    {
                        Instantiate(imageExporter, assetGO.transform).name = "ImageExporter";
                    }
                    
                    assetGO.GetOrAddComponent<ImageURLTracker>().AddPropertyItem(new PropertyVisibility(PropertyItemType.ImageURL, VisibilityState.Show));

                    break;
            }
        }

        assetGO.GetOrAddComponent<HierarchyEventChecker>();

        AddTransformTracker(assetGO, assetType);

        var placedAsset = assetGO.GetOrAddComponent<PlacedAsset>();
        placedAsset.SetAssetMeta(assetMeta);
        // ChangeName receives the final name, which for new assets is the unique one chosen above.
        placedAsset.ChangeName(assetGO.name);

        // A null metaSO leaves the PlacedAsset's resource metadata as it was.
        if (metaSO != null)
        {
            placedAsset.SetAddressableResourceMetaSO(metaSO);
        }

        AddStyle3DTracker(assetGO, placedAsset);

        AddTextTracker(assetGO, assetType);

        AddVideoURLTracker(assetGO, assetType);

        assetGO.GetOrAddComponent<ObjectPointerEventBridge>();
        
        // Each PlacedAssetAnimation already on the root gets its own AnimationTracker; an empty
        // array skips the loop.
        var animations = assetGO.GetComponents<PlacedAssetAnimation>();
        if (animations != null && animations.Count() > 0)
        {
            foreach (var animation in animations)
            {
                AddAnimationTracker(assetGO, animation);
            }
        }
        
        // Fired after every component above is in place, so listeners see the finished object.
        attributeGroup.OnComponentUpdate.Invoke();

        return assetGO;
    }

    /// <summary>
    /// Adds ExportIgnore to every transform under rootAssetGO except these: PlacedAsset objects,
    /// each ImageExporter and its direct parent, SquareGraphics objects, and every active transform
    /// under each TMP_InputField. Exceptions are matched by transform instance ID. The final scan
    /// skips inactive objects, unlike the collection passes, so inactive transforms never get
    /// ExportIgnore.
    /// </summary>
    public void AttachExportIgnore(GameObject rootAssetGO)
    {
        var exportIgnoreExcepts = new List<int>();
        
        rootAssetGO.GetComponentsInChildren<PlacedAsset>(true).ToList()
            .ForEach((placedAsset) => exportIgnoreExcepts.Add(placedAsset.transform.GetInstanceID()));

        rootAssetGO.GetComponentsInChildren<ImageExporter>(true).ToList()
            .ForEach((exporter) =>
            {
                exportIgnoreExcepts.Add(exporter.transform.parent.GetInstanceID());
                exportIgnoreExcepts.Add(exporter.transform.GetInstanceID());
            });
        
        rootAssetGO.GetComponentsInChildren<SquareGraphics>(true).ToList()
            .ForEach((graphics) => exportIgnoreExcepts.Add(graphics.transform.GetInstanceID()));
        
        rootAssetGO.GetComponentsInChildren<TMP_InputField>(true).ToList()
            .ForEach((inputField) =>
            {
                inputField.GetComponentsInChildren<Transform>().ToList()
                    .ForEach((t) => exportIgnoreExcepts.Add(t.transform.GetInstanceID()));
            });

        rootAssetGO.GetComponentsInChildren<Transform>().ToList()
            .ForEach((child) =>
            {
                if(!exportIgnoreExcepts.Contains(child.GetInstanceID()))
                {
                    child.GetOrAddComponent<ExportIgnore>();
                }
            });
    }
    
    /// <summary>
    /// RawImage and InteriorFrame get a MediaStateMachine configured and bound to that type. Text
    /// gets a TextEditingAssetsStateMachine fed every TMP_InputField below the root, inactive ones
    /// included. Every other type, and null, gets a plain AssetStateMachine.
    /// </summary>
    public AssetStateMachine AddStateMachine(GameObject assetGO, AssetType? type)
    {
        if(type != null)
        {
            switch (type)
            {
                case AssetType.RawImage:
                case AssetType.InteriorFrame:
                    var mediaStateMachine = assetGO.GetOrAddComponent<MediaStateMachine>();
                        
                    mediaStateMachine.ConfigMediaType((AssetType)type);
                    mediaStateMachine.Bind((AssetType)type);

                    return mediaStateMachine;

                case AssetType.Text:
                    var textEditingAssetStateMachine = assetGO.GetOrAddComponent<TextEditingAssetsStateMachine>();

                    var inputFields = assetGO.GetComponentsInChildren<TMP_InputField>(true).ToList();
                    textEditingAssetStateMachine.SetInputFields(inputFields);

                    return textEditingAssetStateMachine;
            }
        }
        
        return assetGO.GetOrAddComponent<AssetStateMachine>();
    }

    /// <summary>
    /// Names a new GameObject from AuthoringConstants and decorates it, which also records it as
    /// the layer used for collider measurement.
    /// </summary>
    public GameObject CreatePlacedAssetLayerRoot()
    {
        GameObject result = new GameObject(AuthoringConstants.PlacedAssetLayer);
        return PlacedLayerRootComponentDecoration(result);
    }

    /// <summary>
    /// Same as the placed-asset root, but the lighter decoration below does not record the layer.
    /// </summary>
    public GameObject CreateAutoPlayLayerRoot()
    {
        GameObject result = new GameObject(AuthoringConstants.AutoPlayLayer);
        return AutoPlayLayerRootComponentDecoration(result);
    }

    /// <summary>
    /// Autoplay roots get only the export markers, without the hierarchy-event and explorer
    /// components that placed-asset roots receive.
    /// </summary>
    public GameObject AutoPlayLayerRootComponentDecoration(GameObject autoPlayLayerGO)
    {
        autoPlayLayerGO.GetOrAddComponent<ExportHelper>().SetAssetType(AssetType.PlacedAsset);

        autoPlayLayerGO.GetOrAddComponent<ExportRoot>();

        return autoPlayLayerGO;
    }

    /// <summary>
    /// Overwrites placedAssetLayer, so the last root decorated is the one AddColliderAroundChildren
    /// uses.
    /// </summary>
    public GameObject PlacedLayerRootComponentDecoration(GameObject placedAssetLayerGO)
    {
        placedAssetLayerGO.GetOrAddComponent<ExportHelper>().SetAssetType(AssetType.PlacedAsset);

        placedAssetLayerGO.GetOrAddComponent<ExportRoot>();
        placedAssetLayerGO.GetOrAddComponent<HierarchyEventManager>();
        placedAssetLayerGO.GetOrAddComponent<HierarchyEventChecker>();
        placedAssetLayerGO.GetOrAddComponent<ExplorerAsset>();

        placedAssetLayer = placedAssetLayerGO.transform;

        return placedAssetLayerGO;
    }
    
    /// <summary>
    /// Rotation is yaw only. A 3D asset is turned 180 degrees from the camera's heading, so with a
    /// camera yaw of 30 a 3D asset gets 210 and a 2D asset gets 30. The position is where the
    /// camera's forward ray hits structure or ground within maxDistance; otherwise it is the point
    /// maxDistance ahead. Either way it is lifted by the collider's half-height. The asset needs a
    /// Collider. The type comes from subCategory, whereas AssetComponentDecoration reads category.
    /// </summary>
    public GameObject SetPositionAndRotationAsMainCamera(GameObject assetGO, AddressableAssetMetaResponse assetMeta)
    {
        var assetType = GetExportType(assetMeta.subCategory);
        bool is2DAsset = Checked2DAssets(assetGO, assetType);

        LayerMask layerMask = LayerMask.GetMask(LAYER_STRUCTURE, LAYER_GROUND);
        var extend = assetGO.GetComponent<Collider>().bounds.extents.y;
        assetGO.transform.rotation = Quaternion.Euler(0, MainCamera.transform.eulerAngles.y + (is2DAsset ? 0 : 180), 0);

        if (Physics.Raycast(MainCamera.transform.position, MainCamera.transform.forward, out var hit, maxDistance, layerMask))
        {
            assetGO.transform.position = hit.point + (extend * Vector3.up);
        }
        else
        {
            assetGO.transform.position = MainCamera.transform.position + MainCamera.transform.forward * maxDistance + (extend * Vector3.up);
        }

        return assetGO;
    }
    
    /// <summary>
    /// Any root with a Canvas counts as 2D, whatever its type. For RawImage and Text the canvas
    /// also gets the main camera as worldCamera, on every call, including the one from
    /// AddBoxCollider.
    /// </summary>
    private bool Checked2DAssets(GameObject assetGO, AssetType? assetType)
    {
        var is2DAsset = assetGO.TryGetComponent<Canvas>(out var canvas);

        if (assetType != null)
        {
            switch (assetType)
            {
                case AssetType.RawImage:
                case AssetType.Text:
                    canvas.worldCamera = mainCamera;
                    return is2DAsset;
            }
        }
        
        return is2DAsset;
    }

    /// <summary>
    /// Unknown or null strings fall through to null. IconArrow and IconUI only set the export and
    /// state-machine asset type here; otherwise they get the generic state machine and Transform
    /// tracker.
    /// </summary>
    private AssetType? GetExportType(string category)
    {
        switch (category)
        {
            case "interior_frame": 
                return AssetType.InteriorFrame;
            case "icon_arrow": 
                return AssetType.IconArrow;
            case "icon_ui": 
                return AssetType.IconUI;
            case "2Dasset_text": 
                return AssetType.Text;
            case "2Dasset_video": 
                return AssetType.RawImage;
        } 

        return null;
    }

    /// <summary>
    /// RawImage and Text track RectTransform position, rotation and size. Every other type, and
    /// null, tracks Transform position, rotation and scale.
    /// </summary>
    public void AddTransformTracker(GameObject go, AssetType? type)
    {
        if(type != null)
        {
            switch (type)
            {
                case AssetType.RawImage:
                case AssetType.Text:
                    var rectTransformTracker = go.GetOrAddComponent<RectTransformTracker>();

                    rectTransformTracker.AddPropertyItem(new PropertyVisibility(PropertyItemType.RectPosition, VisibilityState.Show));
                    rectTransformTracker.AddPropertyItem(new PropertyVisibility(PropertyItemType.RectRotation, VisibilityState.Show));
                    rectTransformTracker.AddPropertyItem(new PropertyVisibility(PropertyItemType.RectSize, VisibilityState.Show));

                    return;
            }
        }

        var transformTracker = go.GetOrAddComponent<TransformTracker>();
        
        transformTracker.AddPropertyItem(new PropertyVisibility(PropertyItemType.Position, VisibilityState.Show));
        transformTracker.AddPropertyItem(new PropertyVisibility(PropertyItemType.Rotation, VisibilityState.Show));
        transformTracker.AddPropertyItem(new PropertyVisibility(PropertyItemType.Scale, VisibilityState.Show));
    }

    /// <summary>
    /// The StyleTracker goes on the first active MaskableGraphic found under go, which may be go
    /// itself.
    /// </summary>
    private void AddStyle2DTracker(GameObject go)
    {
        var style2DTracker = go.GetComponentInChildren<MaskableGraphic>().GetOrAddComponent<StyleTracker>();
        style2DTracker.AddPropertyItem(new PropertyVisibility(PropertyItemType.Color, VisibilityState.Show));
        style2DTracker.AddPropertyItem(new PropertyVisibility(PropertyItemType.Transparency, VisibilityState.Show));
    }

    /// <summary>
    /// Assets whose PlacedAsset reports no material color get no Style3DTracker.
    /// </summary>
    private void AddStyle3DTracker(GameObject go, PlacedAsset placedAsset)
    {
        if (!placedAsset.HasMaterialColor)
        {
            return;
        }
        
        var style3DTracker = go.GetOrAddComponent<Style3DTracker>();
        style3DTracker.SetPlacedAsset(placedAsset);
        style3DTracker.AddPropertyItem(new PropertyVisibility(PropertyItemType.Color, VisibilityState.Show));
    }

    /// <summary>
    /// The tracker is placed on the first active TMP_InputField under the asset, not on the root.
    /// </summary>
    private void AddTextTracker(GameObject assetGO,AssetType? exportType)
    {
        if (exportType != null && exportType is AssetType.Text)
        {
            var textTracker = assetGO.GetComponentInChildren<TMP_InputField>().GetOrAddComponent<TextTracker>();
            textTracker.AddPropertyItem(new PropertyVisibility(PropertyItemType.TextContent, VisibilityState.Show));
            textTracker.AddPropertyItem(new PropertyVisibility(PropertyItemType.TextFontType, VisibilityState.Show));
            textTracker.AddPropertyItem(new PropertyVisibility(PropertyItemType.TextColor, VisibilityState.Show));
            textTracker.AddPropertyItem(new PropertyVisibility(PropertyItemType.TextAlign, VisibilityState.Show));
        }
    }

    /// <summary>
    /// The tracker is placed on the first active RawImageGraphics under the asset, not on the root.
    /// </summary>
    private void AddVideoURLTracker(GameObject assetGO, AssetType? exportType)
    {
        if (exportType != null && exportType is AssetType.RawImage)
        {
            var videoUrlTracker = assetGO.GetComponentInChildren<RawImageGraphics>().GetOrAddComponent<VideoURLTracker>();
            videoUrlTracker.AddPropertyItem(new PropertyVisibility(PropertyItemType.VideoURL, VisibilityState.Show));
        }
    }

    /// <summary>
    /// Reuses or adds a PlacedAssetAnimation on go, yet still adds a new AnimationTracker on each
    /// call. Needs an AssetStateMachine component on go, for example one from AddStateMachine.
    /// </summary>
    public void AddAnimationTracker(GameObject go)
    {
        AddAnimationTracker(go, go.GetOrAddComponent<PlacedAssetAnimation>());
    }

    /// <summary>
    /// The tracker starts tracking against the state machine before the animation is registered
    /// with it.
    /// </summary>
    private void AddAnimationTracker(GameObject go, PlacedAssetAnimation placedAssetAnimation)
    {
        var stateManager = go.GetComponent<AssetStateMachine>();

        placedAssetAnimation.SetCurveSO(animationCurveSO);

        var transformAnimationTracker = go.AddComponent<AnimationTracker>();
        transformAnimationTracker.AddPropertyItem(new PropertyVisibility(PropertyItemType.AnimType, VisibilityState.Show));
        transformAnimationTracker.AddPropertyItem(new PropertyVisibility(PropertyItemType.AnimName, VisibilityState.Show));
        transformAnimationTracker.AddPropertyItem(new PropertyVisibility(PropertyItemType.AnimEaseType, VisibilityState.Show));
        transformAnimationTracker.AddPropertyItem(new PropertyVisibility(PropertyItemType.AnimDuration, VisibilityState.Show));
        transformAnimationTracker.AddPropertyItem(new PropertyVisibility(PropertyItemType.AnimLoop, VisibilityState.Show));
        transformAnimationTracker.AddPropertyItem(new PropertyVisibility(PropertyItemType.AnimDelay, VisibilityState.Show));
        transformAnimationTracker.AddPropertyItem(new PropertyVisibility(PropertyItemType.AnimDirection, VisibilityState.Show));

        transformAnimationTracker.StartTracking(stateManager);

        stateManager.AddAnimation(placedAssetAnimation);
    }

    /// <summary>
    /// 2D roots get a flat box sized to the RectTransform, so a 400 by 300 rect gives a 400 x 300 x
    /// 0 collider. Other roots get a box around their renderers.
    /// </summary>
    public void AddBoxCollider(GameObject go, PlacedAssetMeta assetMeta)
    {
        var exportType = GetExportType(assetMeta.category);
        bool is2DAsset = Checked2DAssets(go, exportType);

        if (is2DAsset)
        {
            var boxCollider = go.GetOrAddComponent<BoxCollider>();
            var rectTransform = go.GetComponent<RectTransform>();
            boxCollider.size = new Vector3(rectTransform.rect.width, rectTransform.rect.height, 0);
        }
        else
        {
            AddColliderAroundChildren(go);
        }
    }

    /// <summary>
    /// Reach of the placement raycast, and the fallback distance when the ray hits nothing.
    /// </summary>
    private float maxDistance = 10f;
    
    /// <summary>
    /// Moves the model under placedAssetLayer with an identity local transform, so the world-space
    /// renderer bounds line up with the model's own axes as far as the layer is untransformed.
    /// Afterwards the local pose under the layer is restored. It is then reparented with world pose
    /// kept and returned to its sibling index, which brings back its original placement.
    /// </summary>
    private void AddColliderAroundChildren(GameObject assetModel)
    {
        Transform parent = assetModel.transform.parent;
        int childNumber = assetModel.transform.GetSiblingIndex();

        // Calculate the bounds by encapsulating the renderers
        assetModel.transform.SetParent(placedAssetLayer);

        var originPos = assetModel.transform.localPosition;
        var originRot = assetModel.transform.localRotation;
        var originScale = assetModel.transform.localScale;

        assetModel.transform.localPosition = Vector3.zero;
        assetModel.transform.localRotation = Quaternion.identity;
        assetModel.transform.localScale = Vector3.one;

        // Starts as an empty box at the origin; the first renderer replaces it instead of being
        // merged, so the origin is not pulled into the box.
        Bounds totalBounds = new Bounds(Vector3.zero, Vector3.zero);

        if(assetModel.transform.TryGetComponent(out Renderer rootRenderer))
        {
            totalBounds = rootRenderer.bounds;
        }

        var childTransforms = assetModel.GetComponentsInChildren<Transform>();
        foreach (var childTransform in childTransforms)
        {
            // The walk is depth-first from the root over active transforms. It stops entirely at
            // the first nested PlacedAsset, leaving out that asset and every transform after it in
            // the order.
            if (childTransforms[0] != childTransform && childTransform.GetComponent<PlacedAsset>())
            {
                break;
            }

            if (childTransform.TryGetComponent(out Renderer renderer))
            {
                // Zero extents mean nothing with size has been measured yet, so this renderer's
                // bounds become the starting box.
                if (totalBounds.extents == Vector3.zero)
                {
                    totalBounds = renderer.bounds;
                }
                totalBounds.Encapsulate(renderer.bounds);
            }
        }

        var collider = assetModel.AddComponent<BoxCollider>();
        // The model sits at the layer's origin unrotated, so subtracting its position gives a
        // local center. For example, bounds centered at (0,1,0) with the model at the origin give
        // a center of (0,1,0). With no active renderers, the box stays zero-sized.
        collider.center = totalBounds.center - assetModel.transform.position;
        collider.size = totalBounds.size;

        assetModel.transform.localPosition = originPos;
        assetModel.transform.localRotation = originRot;
        assetModel.transform.localScale = originScale;
        
        assetModel.transform.SetParent(parent);
        assetModel.transform.SetSiblingIndex(childNumber);
    }
}
