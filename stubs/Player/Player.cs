// Stand-in for the Unity player: builds a scene from its root classes (filling serialized references as the scene
// file would), runs frames, and reads typed commands on stdin as the user's mouse and keyboard.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public sealed class Player : IDisposable
{
    // Scene name → its root classes, each on its own GameObject named after the first class: "A+B" puts B on
    // A's object too ("Camera+B" puts B on the main camera); "P/A" puts A on a child of P's object (what P finds with
    // GetComponentInChildren).
    public static readonly Dictionary<string, string[]> Scenes = new Dictionary<string, string[]>
    {
        { "ProjectLoadScene", new[] { "ProjectSceneScope", "ProjectLoadSceneView", "BetaMark" } },
        { "XRStudioScene", new[] { "ProjectSceneScope", "XRStudioSceneView", "UniversalStateBroker", "Gizmo+DebugDrawer", "InputBroker", "CameraCaptureComponent", "RecycleBin", "XRStudioController", "MapEventDispatcher", "StudioCameraCanvas", "Camera+SmoothCameraManager+SequenceAnimation", "SmoothTextureManager" } },
        { "PlaceSDKDeinitScene", new[] { "PlaceSDKDeinitScene" } },
        { "StudioSceneView", new[] { "ProjectSceneScope", "StudioSceneView" } },
        { "SceneControllerBehaviour", new[] { "ProjectSceneScope", "SceneControllerBehaviour+SelectedObjectDragDropBehaviour", "UIBehaviour", "UIBehaviour/GridCreatorUI", "UIBehaviour/ObjectListUIBehaviour", "UIBehaviour/GizmoControl", "UIBehaviour/HierarchyUIBehaviour", "ScreenInputTrigger", "GizmoBehaviour+DebugDrawer+GizmoSelector" } },
        { "StudioView", new[] { "ProjectSceneScope", "StudioView", "Gizmo+DebugDrawer", "UniversalStateBroker", "InputBroker" } },
        { "StudioResourceView", new[] { "StudioResourceView" } },
        { "StudioResourceCaptureView", new[] { "StudioResourceCaptureView" } },
    };

    static readonly string[] dragPlanes = { "XY_Front", "XY_Back", "YZ_Left", "YZ_Right", "XZ_Bottom", "XZ_Top" };

    // "Class.field" of a GameObject or component field → the (other) components the code reads from that object (a
    // first class derived from a component field's type is the class it holds); null leaves the field empty.
    // "Class.field i" is the object of entry i of a list; "child/A+B" is a child object holding A and B.
    public static readonly Dictionary<string, string[]> FieldObjects = new Dictionary<string, string[]>
    {
        { "XRStudioSceneView.loadingPopupViewPrefab", new[] { "LoadingPopupView" } },
        { "ProgramBarView.menuItemPrefab", new[] { "MenuItemView" } },
        { "ProgramBarView.menuItemBlocker", new[] { "Button" } },
        { "PropertyView.addBtnArea", new[] { "AddAnimationButton" } },
        { "QuickGuideSO.guideViewPrefab", new[] { "QuickGuideView" } },
        { "ProjectListView.cellViewPrefab", new[] { "ProjectListSectionView", "HorizontalLayoutGroup" } },
        { "ProjectListSectionView.toProjectButtonPrefab", new[] { "ToProjectButton" } },
        { "POVListView.assetsInfoCellViewPrefab", new[] { "POVListCellView" } },
        { "InventoryView.assetsInfoCellViewPrefab", new[] { "AssetInfoCellView" } },
        { "AssetDecoratorSO.imageExporter", new[] { "Canvas", "image/Image+ImageExporter" } },
        { "ImageExporter.targetImage", null },
        { "MyProjectListView.cellViewPrefab", new[] { "MyProjectListCell" } },
        { "ToolBarView.startPointButton", new[] { "ToggleButton" } },
        { "ToolBarView.showAutoPlayViewButton", new[] { "ToggleButton" } },
        { "PropertySO.propertyItemBox", new[] { "PropertyItemBox" } },
        { "PropertyItemBox.content", new[] { "VerticalLayoutGroup" } },
        { "PropertySO.positionItem", new[] { "PositionBehaviour", "TriValuePropertyItem" } },
        { "PropertySO.rotationItem", new[] { "RotationBehaviour", "TriValuePropertyItem" } },
        { "PropertySO.scaleItem", new[] { "ScaleBehaviour", "TriValuePropertyItem" } },
        { "PropertySO.rectPositionItem", new[] { "TriValuePropertyItem", "RectPositionBehaviour" } },
        { "PropertySO.rectRotationItem", new[] { "TriValuePropertyItem", "RectRotationBehaviour" } },
        { "PropertySO.rectSizeItem", new[] { "CoupleValuePropertyItem", "RectSizeBehaviour" } },
        { "PropertySO.videoUrlItem", new[] { "VideoURLBehaviour" } },
        { "PropertySO.imageUrlItem", new[] { "ImageURLBehaviour" } },
        { "PropertySO.textContentItem", new[] { "TextContentBehaviour" } },
        { "PropertySO.textFontTypeItem", new[] { "FontTypeBehaviour" } },
        { "PropertySO.textColorItem", new[] { "ColorPropertyItem", "FontColorBehaviour" } },
        { "PropertySO.textAlignItem", new[] { "TextAlignBehaviour" } },
        { "TriValuePropertyItem.xValue", new[] { "Text Area/Placeholder/TextMeshProUGUI", "Text Area/Text/TextMeshProUGUI" } },
        { "TriValuePropertyItem.yValue", new[] { "Text Area/Placeholder/TextMeshProUGUI", "Text Area/Text/TextMeshProUGUI" } },
        { "TriValuePropertyItem.zValue", new[] { "Text Area/Placeholder/TextMeshProUGUI", "Text Area/Text/TextMeshProUGUI" } },
        { "ColorPropertyItem.colorDisplay", new[] { "Button" } },
        { "ColorPropertyItem.colorPickerPrefab", new[] { "ColorPickerPopup" } },
        { "TextAlignBehaviour.toggleGroup", new[] { "left/Toggle+Image", "center/Toggle+Image", "right/Toggle+Image" } },
        { "ExplorerView.explorerItemPrefab", new[] { "ExplorerItem", "Selectable" } },
        { "StudioResourceView.assetsScrollCellPrefab", new[] { "Button", "AssetInfoButton" } },
        { "DetailViewResoruceSO.sideMenuTitleViewPerfab", new[] { "SideMenuTitleView" } },
        { "DetailViewResource.detailPrefabs 0", new[] { "DashboardDetailView" } },
        { "DetailViewResource.detailPrefabs 1", new[] { "AllSpaceDetailView", "spaceDetailView/SpaceDetailView" } },
        { "DetailViewResource.detailPrefabs 2", new[] { "UserDetailView" } },
        { "ProjectPathView.projectPathButtonPrefabs", new[] { "ProjectPathButton", "Button" } },
        { "AllSpaceDetailView.allSpaceScrollCellPrefab", new[] { "AllSpaceScrollCell" } },
        { "SpaceView.rightSideMenuView", new[] { "tagButton/SideMenuButton+Button" } },
        { "BottomMenuView.perspectiveGroup", new[] { "floorSelectionButton/FloorSelectionButton+Button" } },
        { "TooltipButton.tooltip", new[] { "Image" } },
        { "EditItemSO.editSlideObj", new[] { "TagEditSlide" } },
        { "EditItemSO.editOptionsObj", new[] { "EditOptionsView" } },
        { "SceneControllerBehaviour.plane", new[] { "MeshRenderer", "MeshCollider" } },
        { "FurnitureSO.furniturePerfabs", new[] { "MeshRenderer", "MeshCollider" } },
        { "ObjectListUIBehaviour.buttonPrefab", new[] { "GetObjectButton", "Button", "TextMeshProUGUI" } },
        { "GizmoBehaviour.targetObject", null },
        { "Gizmo.positionGizmo", HandleSet("positionGizmo", "Pole", "Handle") }, { "Gizmo.rotationGizmo", HandleSet("rotationGizmo", "Torus") },
        { "Gizmo.scaleGizmo", HandleSet("scaleGizmo", "Pole", "Handle+GizmoScaleMgr") }, { "GizmoBase.pointerEventBridges", null },
        { "Gizmo.anchorObject", dragPlanes.Select(face => face + "/BoxCollider").ToArray() },
        { "GizmoBehaviour.positionGizmo", new[] { "xAxis/BoxCollider", "yAxis/BoxCollider", "zAxis/BoxCollider" } },
        { "GizmoBehaviour.rotationGizmo", new[] { "xAxis/BoxCollider", "yAxis/BoxCollider", "zAxis/BoxCollider" } },
        { "GizmoBehaviour.scaleGizmo", new[] { "xAxis/BoxCollider", "yAxis/BoxCollider", "zAxis/BoxCollider" } },
        { "GizmoBehaviour.anchorObject", dragPlanes.Select(face => face + "/BoxCollider").ToArray() },
        { "StudioView.assetButtonGameObject", new[] { "AssetButtonView", "Image" } },
        { "StudioView.toolBarGameObject", new[] { "ToolBarView" } },
        { "ToolBarView.toolButtons", new[] { "ToolBarButtonView" } },
        { "TwoDimensionalAssetsSO.figureContentPrefabs 0", new[] { "SquareGraphics" } },
        { "TwoDimensionalAssetsSO.figureContentPrefabs 1", new[] { "TriangleGraphics" } },
        { "FloorSelectionButton.floorButton", new[] { "Button", "TextMeshProUGUI" } },
        { "MakeAutoPlayView.cellViewPrefab", new[] { "AutoPlayFrameCell", "Image" } },
        { "AutoPlayFrameCell.eidtorFrameButton", new[] { "Image" } },
        { "ExplorerView.content", new[] { "VerticalLayoutGroup" } },
        { "PropertySO.colorItem", new[] { "ColorBehaviour", "ColorPropertyItem" } },
        { "PropertySO.animTypeItem", new[] { "DropdownPropertyItem", "AnimTypeBehaviour" } },
        { "PropertySO.animEaseTypeItem", new[] { "DropdownPropertyItem", "AnimEaseTypeBehaviour" } },
        { "PropertySO.animDirectionItem", new[] { "DropdownPropertyItem", "AnimDirectionBehaviour" } },
        { "DropdownPropertyItem.value", new[] { "Label/TextMeshProUGUI" } }, { "InventoryView.dropDown", new[] { "Label/TextMeshProUGUI" } },
        { "MakerConfigView.domainDropDown", new[] { "Label/TextMeshProUGUI" } }, { "MakerConfigView.modeDropDown", new[] { "Label/TextMeshProUGUI" } },
        { "MakerConfigView.stepDropDown", new[] { "Label/TextMeshProUGUI" } },
        { "DropdownPropertyItem.dropdown", null }, { "AnimTypeBehaviour.dropdown", null }, { "AnimEaseTypeBehaviour.dropdown", null }, { "AnimDirectionBehaviour.dropdown", null },
        { "PropertySO.animNameItem", new[] { "SinglePropertyItem", "AnimNameBehaviour" } },
        { "PropertySO.animDurationItem", new[] { "SinglePropertyItem", "AnimDurationBehaviour" } },
        { "PropertySO.animDelayItem", new[] { "SinglePropertyItem", "AnimDelayBehaviour" } },
        { "PropertySO.animLoopItem", new[] { "CheckboxPropertyItem", "IterationBehaviour" } },
    };

    // "Class.field" of a string field → the text the scene holds in it (a relative path is taken from the working
    // directory, as the editor takes it from the project folder).
    public static readonly Dictionary<string, string> Values = new Dictionary<string, string>
    {
        { "StudioResourceView.WaitingUploadResourcePath", "WaitingUploadResource" }, { "ClosePopupView.titleText", "{0}" },
    };

    // "Class.field" of a list of references → the number of entries the scene holds in it, each made as a field's
    // object ("Class.field i" for entry i).
    public static readonly Dictionary<string, int> Counts = new Dictionary<string, int>
    {
        { "GizmoControl.toggles", 4 }, { "FurnitureSO.furniturePerfabs", 2 }, { "ToolBarView.toolButtons", 4 },
        { "TwoDimensionalAssetsSO.figureContentPrefabs", 2 },
    };

    // A grid gizmo's handle set: an object per axis, its box at the axis's end, on the gizmo layer.
    static readonly string[] gizmoHandles = { "xAxis.layer=Gizmo", "xAxis.transform.localPosition=1.5 0 0", "yAxis.layer=Gizmo", "yAxis.transform.localPosition=0 1.5 0", "zAxis.layer=Gizmo", "zAxis.transform.localPosition=0 0 1.5" };

    // "Class.field" (then "Class.field i" for entry i) → what the scene sets on the object made for that field, or
    // "Class" → on each component of that class it holds: "member=value", the member a path from the object (a class
    // name is its component: "MeshRenderer.localBounds"), the value read as Parse says. Boxes stand for missing meshes.
    public static readonly Dictionary<string, string[]> Members = new Dictionary<string, string[]>
    {
        { "ScreenInputTrigger", new[] { "layerMaskForRay=Default", "layerMaskForGizmo=Gizmo" } },
        // The grid scene's controller, where new furniture is made, stands at the world's origin, not at its canvas's centre.
        { "SceneControllerBehaviour", new[] { "transform.position=0 0 0" } },
        { "ScreenInputTrigger.mainCamera", new[] { "transform.position=5 10 -5", "transform.eulerAngles=45 0 0" } },
        { "GizmoControl.toggles", new[] { "group=@toggleGroup" } },
        { "GizmoControl.toggles 0", new[] { "isOn=true" } },
        { "SceneControllerBehaviour.plane", new[] { "tag=DropArea", "layer=DropArea", "MeshRenderer.sharedMaterial=Grid", "MeshRenderer.localBounds=0 0 0 10 0 10", "MeshCollider.sharedMesh=10 0 10" } },
        { "FurnitureSO.furniturePerfabs", new[] { "MeshRenderer.sharedMaterial=Furniture", "MeshRenderer.localBounds=0 0 0 1 1 1", "MeshCollider.sharedMesh=1 1 1" } },
        // The frame strip along the screen's bottom edge, the frames' drag surface over its list; a frame's edit button in its corner.
        { "XRStudioSceneView.makeAutoPlayView", new[] { "transform.anchorMin=0 0", "transform.anchorMax=1 0", "transform.pivot=0.5 0", "transform.sizeDelta=0 213" } },
        { "MakeAutoPlayView.scroller", new[] { "scrollDirection=Horizontal", "transform.anchorMin=0 0", "transform.anchorMax=1 1", "transform.offsetMin=0 34", "transform.offsetMax=0 -48" } },
        { "MakeAutoPlayView.draggableComponent", new[] { "transform.anchorMin=0 0", "transform.anchorMax=1 1", "transform.offsetMin=0 34", "transform.offsetMax=0 -48" } },
        // An explorer row: open; a drop above its top area goes above it, below its bottom area below it, between them into it.
        { "ExplorerItem.foldingToggle", new[] { "isOn=true" } },
        { "ExplorerItem.topArea", new[] { "transform.anchorMin=0.5 0.75", "transform.anchorMax=0.5 0.75" } },
        { "ExplorerItem.bottomArea", new[] { "transform.anchorMin=0.5 0.25", "transform.anchorMax=0.5 0.25" } },
        { "AutoPlayFrameCell.eidtorFrameButton", new[] { "transform.anchorMin=1 1", "transform.anchorMax=1 1", "transform.sizeDelta=24 24", "transform.anchoredPosition=-16 -16" } },
        { "AssetDecoratorSO.imageExporter", new[] { "transform.localScale=0.01 0.01 0.01", "image.ImageExporter.targetImage=@" } },
        { "TriValuePropertyItem", new[] { "xValue.textViewport=@xValue/Text Area", "xValue.textComponent=@xValue/Text Area/Text", "yValue.textViewport=@yValue/Text Area", "yValue.textComponent=@yValue/Text Area/Text", "zValue.textViewport=@zValue/Text Area", "zValue.textComponent=@zValue/Text Area/Text" } },
        { "TextAlignBehaviour", new[] { "toggleGroup.left.Toggle.group=@toggleGroup", "toggleGroup.center.Toggle.group=@toggleGroup", "toggleGroup.right.Toggle.group=@toggleGroup" } },
        { "DropdownPropertyItem", new[] { "dropdown=@value", "value.captionText=@value/Label" } },
        { "InventoryView", new[] { "dropDown.captionText=@dropDown/Label" } },
        { "MakerConfigView", new[] { "domainDropDown.captionText=@domainDropDown/Label", "modeDropDown.captionText=@modeDropDown/Label", "stepDropDown.captionText=@stepDropDown/Label" } },
        // A place slot is empty (-1) until its Configuration gives it a place.
        { "ToProjectButton", new[] { "buttonIndex=-1" } },
        // A dialog's buttons are in it.
        { "MakeAutoPlayView.deleteAllDoneButton", new[] { "transform.parent=@deleteAllPopupView" } }, { "MakeAutoPlayView.deleteAllCancelButton", new[] { "transform.parent=@deleteAllPopupView" } },
        { "MyProjectListView.logInButton", new[] { "transform.parent=@notLogInView" } },
        { "AnimTypeBehaviour", new[] { "dropdown=@DropdownPropertyItem.value" } }, { "AnimEaseTypeBehaviour", new[] { "dropdown=@DropdownPropertyItem.value" } },
        { "AnimDirectionBehaviour", new[] { "dropdown=@DropdownPropertyItem.value" } },
        { "GizmoBehaviour", new[] { "layerMaskForPlane=GizmoPlane" } },
        // The studio gizmo: its handle sets joined, its drag planes around its handles (to their ends), and the panorama
        // sphere whose size bounds a move.
        { "Gizmo", new[] { "planeLayer=GizmoPlane" } },
        { "Gizmo.positionGizmo", HandleSettings("positionGizmo", "Pole", "Handle") }, { "Gizmo.rotationGizmo", HandleSettings("rotationGizmo", "Torus") },
        { "Gizmo.scaleGizmo", HandleSettings("scaleGizmo", "Pole", "Handle+GizmoScaleMgr") },
        { "Gizmo.anchorObject", DragPlanes("1.1", "2.2") },
        { "SmoothTextureManager", new[] { "transform.localScale=200 200 200" } },
        { "GizmoBehaviour.positionGizmo", gizmoHandles }, { "GizmoBehaviour.rotationGizmo", gizmoHandles }, { "GizmoBehaviour.scaleGizmo", gizmoHandles },
        { "GizmoBehaviour.anchorObject", DragPlanes("1", "2") },
        { "GizmoSelector", new[] { "positionParts.xAxisObject=@GizmoBehaviour/positionGizmo/xAxis", "positionParts.yAxisObject=@GizmoBehaviour/positionGizmo/yAxis", "positionParts.zAxisObject=@GizmoBehaviour/positionGizmo/zAxis",
            "rotationParts.xAxisObject=@GizmoBehaviour/rotationGizmo/xAxis", "rotationParts.yAxisObject=@GizmoBehaviour/rotationGizmo/yAxis", "rotationParts.zAxisObject=@GizmoBehaviour/rotationGizmo/zAxis",
            "scaleParts.xAxisObject=@GizmoBehaviour/scaleGizmo/xAxis", "scaleParts.yAxisObject=@GizmoBehaviour/scaleGizmo/yAxis", "scaleParts.zAxisObject=@GizmoBehaviour/scaleGizmo/zAxis" } },
    };

    // A studio gizmo's handle set, the object in Gizmo's field of that name holding the GizmoBase of its class: per axis an
    // object holding its parts (of two, the first halfway along the axis; the last at its end), each a box on the gizmo
    // layer with a pointer bridge of its kind ("Handle+GizmoScaleMgr": and that class); the set's parts and bridges joined.
    // The scale set also has a centre box at the gizmo's centre (its parts' centerObject), whose drag scales evenly.
    static string[] HandleSet(string field, params string[] kinds)
    {
        return new[] { Class(field) }.Concat(from axis in "xyz" from kind in kinds
            select axis + "Axis/" + kind.Split('+')[0] + "/BoxCollider+GizmoPointerEventBridge" + kind.Substring(kind.Split('+')[0].Length))
            .Concat(field == "scaleGizmo" ? new[] { "center/BoxCollider+GizmoPointerEventBridge" } : new string[0]).ToArray();
    }

    static string[] HandleSettings(string field, params string[] kinds)
    {
        var settings = new List<string>();
        var bridges = new List<string>();
        foreach (var axis in "xyz")
        {
            for (int k = 0; k < kinds.Length; k++)
            {
                var part = axis + "Axis." + kinds[k].Split('+')[0];
                var end = k < kinds.Length - 1 ? "0.5" : "1";
                settings.AddRange(new[] { part + ".layer=Gizmo", part + ".BoxCollider.size=0.2 0.2 0.2", part + ".GizmoPointerEventBridge.part=" + kinds[k].Split('+')[0],
                    part + ".transform.localPosition=" + (axis == 'x' ? end + " 0 0" : axis == 'y' ? "0 " + end + " 0" : "0 0 " + end) });
                bridges.Add("@" + field + "/" + part.Replace('.', '/'));
            }
            settings.Add(Class(field) + ".parts." + axis + "AxisObject=@" + field + "/" + axis + "Axis");
        }
        if (field == "scaleGizmo")
        {
            settings.AddRange(new[] { "center.layer=Gizmo", "center.BoxCollider.size=0.2 0.2 0.2", "center.GizmoPointerEventBridge.part=Center",
                Class(field) + ".parts.centerObject=@" + field + "/center" });
            bridges.Add("@" + field + "/center");
        }
        settings.Add(Class(field) + ".pointerEventBridges=" + string.Join(",", bridges));
        settings.Add(Class(field) + ".gizmoLayer=Gizmo");
        return settings.ToArray();
    }

    // A gizmo's drag planes: the faces of a box around its centre (half the box's side from it), named by the axes they
    // hold, so that the camera's ray to the centre passes the face it looks at most squarely.
    static string[] DragPlanes(string half, string side) => dragPlanes.SelectMany((face, i) => new[] { face + ".layer=GizmoPlane",
        face + ".BoxCollider.center=" + Across(i, (i % 2 == 0 ? "-" : "") + half, "0"), face + ".BoxCollider.size=" + Across(i, "0", side) }).ToArray();

    // A face's three numbers: the one across it (z for XY, x for YZ, y for XZ), then the others in their places.
    static string Across(int face, string across, string other) => string.Join(" ", "xyz".Select(axis => axis == "zxy"[face / 2] ? across : other));

    static string Class(string field) => char.ToUpper(field[0]) + field.Substring(1);

    // "Class.field" of prefabs whose names don't say so (fields named *Prefab*, under a "Prefab" header, or of an
    // asset are prefabs too): made outside the scene, never awake, for the code to Instantiate.
    public static readonly HashSet<string> PrefabFields = new HashSet<string> { "SceneControllerBehaviour.plane", "UndoRedoHistory.undoRedoActionItem", "FloorSelectionButton.floorButton" };

    // "Class.field.event" → the method of Class that the scene lists on that event of the object in its field, or of its
    // component of that class, or of its child at that path (public handlers that no code calls; in an item prefab, the
    // item's own parts joined); "Class.event" is Class's own event, and "Other.method" the method of its object's
    // component of class Other.
    public static readonly Dictionary<string, string> Wires = new Dictionary<string, string>
    {
        { "StudioLoginView.loginMenu.onLoginSuccess", "OnLoginSuccess" },
        { "StudioLoginView.loginMenu.onLoginFail", "OnLoginFail" },
        { "CreateProjectView.nameInput.onValueChanged", "OnNameInputValueChanged" },
        { "AssetInfoButton.Button.onClick", "OnClickButton" },
        { "ExplorerItem.foldingToggle.onValueChanged", "OnClickFoldingToggle" },
        { "VideoURLBehaviour.inputField.onEndEdit", "OnEndEdit" }, { "MediaStateView.stateButton.onClick", "OnPlayIconClick" },
        { "RectPositionBehaviour.onUpdateX", "TriValuePropertyItem.WriteX" }, { "RectPositionBehaviour.onUpdateY", "TriValuePropertyItem.WriteY" },
        { "RectPositionBehaviour.onUpdateZ", "TriValuePropertyItem.WriteZ" }, { "RectPositionBehaviour.TriValuePropertyItem.xValueOnEndEdit", "XValueOnEndEdit" },
        { "RectPositionBehaviour.TriValuePropertyItem.yValueOnEndEdit", "YValueOnEndEdit" }, { "RectPositionBehaviour.TriValuePropertyItem.zValueOnEndEdit", "ZValueOnEndEdit" },
        { "RectRotationBehaviour.onUpdateX", "TriValuePropertyItem.WriteX" }, { "RectRotationBehaviour.onUpdateY", "TriValuePropertyItem.WriteY" },
        { "RectRotationBehaviour.onUpdateZ", "TriValuePropertyItem.WriteZ" }, { "RectRotationBehaviour.TriValuePropertyItem.xValueOnEndEdit", "XValueOnEndEdit" },
        { "RectRotationBehaviour.TriValuePropertyItem.yValueOnEndEdit", "YValueOnEndEdit" }, { "RectRotationBehaviour.TriValuePropertyItem.zValueOnEndEdit", "ZValueOnEndEdit" },
        { "RectSizeBehaviour.onUpdateWidth", "CoupleValuePropertyItem.WriteX" }, { "RectSizeBehaviour.onUpdateHeight", "CoupleValuePropertyItem.WriteY" },
        { "RectSizeBehaviour.CoupleValuePropertyItem.xValueOnEndEdit", "WidthOnEndEdit" }, { "RectSizeBehaviour.CoupleValuePropertyItem.yValueOnEndEdit", "HeightOnEndEdit" },
        { "FontColorBehaviour.onUpdateColor", "ColorPropertyItem.WriteColor" }, { "FontColorBehaviour.ColorPropertyItem.ValueOnEndEdit", "ColorValueOnEndEdit" },
        { "FontColorBehaviour.ColorPropertyItem.OnValueChangedColorPicker", "OnChangeColorWithColorPicker" },
        { "TextAlignBehaviour.toggleGroup/left.onValueChanged", "SetAlignLeft" }, { "TextAlignBehaviour.toggleGroup/center.onValueChanged", "SetAlignCenter" },
        { "TextAlignBehaviour.toggleGroup/right.onValueChanged", "SetAlignRight" },
        { "TriValuePropertyItem.PositionBehaviour.onUpdateX", "WriteX" }, { "TriValuePropertyItem.PositionBehaviour.onUpdateY", "WriteY" }, { "TriValuePropertyItem.PositionBehaviour.onUpdateZ", "WriteZ" },
        { "PositionBehaviour.TriValuePropertyItem.xValueOnEndEdit", "XValueOnEndEdit" }, { "PositionBehaviour.TriValuePropertyItem.yValueOnEndEdit", "YValueOnEndEdit" }, { "PositionBehaviour.TriValuePropertyItem.zValueOnEndEdit", "ZValueOnEndEdit" },
        { "TriValuePropertyItem.RotationBehaviour.onUpdateX", "WriteX" }, { "TriValuePropertyItem.RotationBehaviour.onUpdateY", "WriteY" }, { "TriValuePropertyItem.RotationBehaviour.onUpdateZ", "WriteZ" },
        { "RotationBehaviour.TriValuePropertyItem.xValueOnEndEdit", "XValueOnEndEdit" }, { "RotationBehaviour.TriValuePropertyItem.yValueOnEndEdit", "YValueOnEndEdit" }, { "RotationBehaviour.TriValuePropertyItem.zValueOnEndEdit", "ZValueOnEndEdit" },
        { "TriValuePropertyItem.ScaleBehaviour.onUpdateX", "WriteX" }, { "TriValuePropertyItem.ScaleBehaviour.onUpdateY", "WriteY" }, { "TriValuePropertyItem.ScaleBehaviour.onUpdateZ", "WriteZ" },
        { "ScaleBehaviour.TriValuePropertyItem.xValueOnEndEdit", "XValueOnEndEdit" }, { "ScaleBehaviour.TriValuePropertyItem.yValueOnEndEdit", "YValueOnEndEdit" }, { "ScaleBehaviour.TriValuePropertyItem.zValueOnEndEdit", "ZValueOnEndEdit" },
        { "ColorPropertyItem.ColorBehaviour.onUpdateColor", "WriteColor" }, { "ColorBehaviour.ColorPropertyItem.ValueOnEndEdit", "ColorValueOnEndEdit" },
        { "ColorBehaviour.ColorPropertyItem.OnValueChangedColorPicker", "OnChangeColorWithColorPicker" },
        { "DropdownPropertyItem.AnimTypeBehaviour.configDropdown", "ConfigDropdownWithType" }, { "AnimTypeBehaviour.DropdownPropertyItem.valueOnSelect", "OnSelectAnimType" },
        { "DropdownPropertyItem.AnimEaseTypeBehaviour.configDropdown", "ConfigDropdownWithType" }, { "AnimEaseTypeBehaviour.DropdownPropertyItem.valueOnSelect", "OnSelectAnimType" },
        { "DropdownPropertyItem.AnimDirectionBehaviour.configDropdown", "ConfigDropdownWithType" }, { "AnimDirectionBehaviour.DropdownPropertyItem.valueOnSelect", "OnSelectAnimDirection" },
        { "SinglePropertyItem.AnimNameBehaviour.onUpdateName", "WriteValue" }, { "AnimNameBehaviour.SinglePropertyItem.valueOnEndEdit", "OnEndEditName" },
        { "SinglePropertyItem.AnimDurationBehaviour.onUpdateDuration", "WriteValue" }, { "AnimDurationBehaviour.SinglePropertyItem.valueOnEndEdit", "OnEndEditDuration" },
        { "SinglePropertyItem.AnimDelayBehaviour.onUpdateDelay", "WriteValue" }, { "AnimDelayBehaviour.SinglePropertyItem.valueOnEndEdit", "OnEndEditDelay" },
        { "CheckboxPropertyItem.IterationBehaviour.onUpdateToggle", "WriteValue" }, { "IterationBehaviour.CheckboxPropertyItem.valueOnTick", "OnUpdateAnimIteration" },
    };

    // "Class.field" of scene objects the scene holds hidden until the code shows them (dialogs, the panels' dims, the grid
    // gizmo's parts).
    public static readonly HashSet<string> HiddenFields = new HashSet<string> { "ProjectLoadSceneView.createProjectView", "XRStudioSceneView.createProjectView", "XRStudioSceneView.closePopupView", "XRStudioSceneView.uploadProjectView",
        "MyProjectListView.notLogInView", "MakeAutoPlayView.deleteAllPopupView", "FloorSelectionButton.floorListGO", "SpaceDetailView.spaceView", "ToProjectButton.border",
        "ProgramBarView.dim", "ToolBarView.dim", "ToolBoxView.dim", "PropertyView.dim", "ExplorerView.dim",
        "GizmoBehaviour.anchorObject", "GizmoBehaviour.positionGizmo", "GizmoBehaviour.rotationGizmo", "GizmoBehaviour.scaleGizmo" };

    // "Class.field" of project objects that the scene holds for that field alone (a panel's own), not shared.
    public static readonly HashSet<string> OwnFields = new HashSet<string> { "InventoryView.searchBehaviour", "ExplorerView.searchBehaviour" };

    // Stand-in classes a scene holds once, so that fields share them (the project's own classes always are).
    public static readonly HashSet<string> SharedStandIns = new HashSet<string> { "Camera", "Canvas", "EventSystem", "XRStudioController", "MapEventDispatcher", "StudioCameraCanvas", "SmoothCameraManager", "SequenceAnimation" };

    // Root classes whose objects stand in the world, not on a canvas (the gizmos, the panorama sphere the map is drawn on).
    public static readonly HashSet<string> WorldRoots = new HashSet<string> { "Gizmo", "GizmoBehaviour", "SmoothTextureManager" };

    // "Class.field" of a component field the scene points at the component of that type on the owner's own object.
    public static readonly HashSet<string> OwnObjectFields = new HashSet<string> { "ToggleButton.button", "ToolBarButtonView.button" };

    static readonly Dictionary<Type, Type> concrete = new Dictionary<Type, Type>
    {
        { typeof(TMP_Text), typeof(TextMeshProUGUI) }, { typeof(Graphic), typeof(Image) }, { typeof(MaskableGraphic), typeof(Image) }
    };

    static readonly Assembly[] assemblies = { Assembly.Load("Studio"), typeof(Host).Assembly };

    public TextWriter Out { get; set; }
    public int SettleFrames { get; set; } = 60;
    public int MaxDepth { get; set; } = 5;
    public readonly List<string> Errors = new List<string>();

    readonly Dictionary<Type, ScriptableObject> assets = new Dictionary<Type, ScriptableObject>();
    readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>();
    readonly List<Component> parts = new List<Component>();
    GameObject prefabRoot;
    bool built;

    public Player(TextWriter output = null)
    {
        Out = output ?? Console.Out;
        SceneManager.OnBuildScene = name => built = Build(name);
        SceneManager.InBuild = Scenes.ContainsKey;
        UnityEngine.AddressableAssets.Addressables.PrefabBuilder = Bundle;
        ScriptableObject.FindAsset = NamedAsset;
        Application.logMessageReceived += OnLog;
        Settings(Path.Combine(AppContext.BaseDirectory, "settings.json"));
    }

    // The build's settings (settings.json beside the Player: PlayerPrefs key → int), stored in PlayerPrefs on the
    // first run, as the standalone build does; values already there (changed in the app) are kept.
    public static void Settings(string path)
    {
        if (!File.Exists(path))
            return;
        foreach (var setting in Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, int>>(File.ReadAllText(path)))
        {
            if (!PlayerPrefs.HasKey(setting.Key))
                PlayerPrefs.SetInt(setting.Key, setting.Value);
        }
        PlayerPrefs.Save();
    }

    public void Dispose()
    {
        SceneManager.OnBuildScene = null;
        SceneManager.InBuild = null;
        UnityEngine.AddressableAssets.Addressables.PrefabBuilder = null;
        ScriptableObject.FindAsset = null;
        Application.logMessageReceived -= OnLog;
    }

    // Errors and exceptions logged through Debug (the stand-in prints them on stderr as they come).
    void OnLog(string condition, string stackTrace, LogType type)
    {
        if (type != LogType.Log && type != LogType.Warning)
            Errors.Add(condition);
    }

    public static int Main(string[] args)
    {
        // The main thread's context, as Unity's: async work resumes on it and its errors are logged.
        System.Threading.SynchronizationContext.SetSynchronizationContext(Host.Context);
        using (var player = new Player())
        {
            player.Load(args.Length > 0 ? args[0] : "ProjectLoadScene");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (Console.IsInputRedirected)
                    Console.WriteLine("> " + line);
                if (!player.Run(line))
                    break;
            }
            // Unity saves the PlayerPrefs when the app quits.
            PlayerPrefs.Save();
        }
        return 0;
    }

    // Runs one typed command; false once the user quits or the app calls Application.Quit.
    public bool Run(string line)
    {
        // The argument is the rest of the line (paths may hold spaces); for "type", the longest part that names an object.
        var words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        var arg = words.Length > 1 ? words[1] : null;
        var cut = words.Length > 0 && words[0] == "type" && arg != null ? Enumerable.Range(1, arg.Length).Reverse()
            .FirstOrDefault(i => (i == arg.Length || arg[i] == ' ') && Find(arg.Substring(0, i)) != null) : 0;
        try
        {
            switch (words.Length > 0 ? words[0] : "")
            {
                case "": break;
                case "click": Click(arg); break;
                case "rclick": Click(arg, PointerEventData.InputButton.Right); break;
                case "doubleclick": Click(arg, clicks: 2); break;
                case "press": Press(arg); break;
                case "move": Move(arg); break;
                case "release": Release(); break;
                case "type": TypeInto(cut > 0 ? arg.Substring(0, cut) : arg, cut > 0 && cut < arg.Length ? arg.Substring(cut + 1) : ""); break;
                case "key": Key(arg); break;
                case "frames": Frames(int.Parse(arg)); break;
                case "show": Out.Write(Show(arg)); break;
                case "scene": Load(arg); break;
                case "login": Login(arg); break;
                case "pick": Crosstales.FB.FileBrowser.NextSelection.Enqueue((arg ?? "").Split('|', StringSplitOptions.RemoveEmptyEntries)); break;
                case "scroll": Scroll(arg); break;
                case "quit": return false;
                default: Out.WriteLine("commands: click <path> [@<x>,<y> | @<path>] [x<n>] | rclick <path> [@...] | doubleclick <path> [@...] | press <path> [@...] | move <path> [@...] | release | pick [<file>[|<file>...]] | scroll <path> <amount> | type <path> <text> | key <KeyCode>[+<KeyCode>] | frames <n> | show [path] | scene <name> | login <user> | quit"); break;
            }
        }
        catch (Exception e)
        {
            Out.WriteLine((e is TargetInvocationException ? e.InnerException : e).Message);
        }
        return !Host.QuitRequested;
    }

    // Frames run with a short sleep when idle, so that replies from other threads can arrive.
    public void Frames(int n) => Host.RunUntil(() => false, n);

    void Settle() => Frames(SettleFrames);

    // Loads a scene as SceneManager.LoadScene does, through the scene table, and runs it; false if it couldn't be built.
    public bool Load(string sceneName)
    {
        built = false;
        SceneManager.LoadScene(sceneName);
        Host.Frame();
        var ok = built;
        Settle();
        return ok;
    }

    // Builds the named scene into the active scene: objects made inactive, references filled, then activated so that
    // Awake sees them. Every scene has a main camera and an event system; each root object is a UI canvas.
    public bool Build(string sceneName)
    {
        if (!Scenes.TryGetValue(sceneName, out var entries))
            return Fail(sceneName, "it is not in the scene table");
        var roots = new List<(string parent, Type[] types)>();
        foreach (var entry in entries)
        {
            var path = entry.Split('/');
            var names = path[path.Length - 1].Split('+');
            var types = names.Select(FindType).ToArray();
            var missing = Array.FindIndex(types, t => t == null || t.IsAbstract || !typeof(Component).IsAssignableFrom(t));
            if (missing >= 0)
                return Fail(sceneName, "class " + names[missing] + " is not in the build");
            roots.Add((path.Length > 1 ? path[0] : null, types));
        }
        parts.Clear();
        var objects = new List<GameObject> { NewObject("Main Camera", null, false), NewObject("EventSystem", null, false) };
        objects[0].tag = "MainCamera";
        parts.Add(objects[0].AddComponent<Camera>());
        parts.Add(objects[1].AddComponent<EventSystem>());
        foreach (var (parent, types) in roots)
        {
            if (types[0] == typeof(Camera))
            {
                parts.AddRange(types.Skip(1).Select(t => objects[0].AddComponent(t)));
                continue;
            }
            if (parent != null)
            {
                var child = NewObject(types[0].Name, objects.First(o => o.name == parent).transform, true);
                parts.AddRange(types.Select(t => child.AddComponent(t)));
                continue;
            }
            var go = NewObject(types[0].Name, null, !WorldRoots.Contains(types[0].Name));
            objects.Add(go);
            if (WorldRoots.Contains(types[0].Name))
            {
                parts.AddRange(types.Select(t => go.AddComponent(t)));
                continue;
            }
            parts.Add(go.AddComponent<Canvas>());
            // An overlay canvas covers the screen at a scale of 1: its rect is the screen's, its centre at the screen's.
            var screen = (RectTransform)go.transform;
            screen.sizeDelta = new Vector2(Screen.width, Screen.height);
            screen.position = screen.sizeDelta / 2f;
            go.AddComponent<CanvasScaler>().referenceResolution = screen.sizeDelta;
            go.AddComponent<GraphicRaycaster>();
            parts.AddRange(types.Select(t => go.AddComponent(t)));
        }
        foreach (var part in parts.ToArray())
            Fill(part, false, 0);
        foreach (var go in objects)
            go.SetActive(true);
        Out.WriteLine("scene " + sceneName);
        return true;
    }

    bool Fail(string sceneName, string why)
    {
        Out.WriteLine("Scene '" + sceneName + "' can't be built: " + why + ".");
        return false;
    }

    static Type FindType(string name)
    {
        foreach (var a in assemblies)
        {
            var t = a.GetType(name) ?? a.GetTypes().FirstOrDefault(x => x.Name == name && !x.IsNested);
            if (t != null)
                return t;
        }
        return null;
    }

    // A new object, inactive until the scene is filled; a child is active under its inactive root.
    static GameObject NewObject(string name, Transform parent, bool ui)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        if (ui)
            go.AddComponent<RectTransform>();
        if (parent == null)
            return go;
        go.transform.SetParent(parent, false);
        go.SetActive(true);
        return go;
    }

    // Prefab assets stay out of the scenes, under an inactive holder, so they never wake.
    Transform PrefabRoot
    {
        get
        {
            if (prefabRoot == null)
            {
                prefabRoot = new GameObject("Prefabs");
                prefabRoot.SetActive(false);
                Object.DontDestroyOnLoad(prefabRoot);
            }
            return prefabRoot.transform;
        }
    }

    static bool IsEngine(Type t)
    {
        var ns = t.Namespace ?? "";
        return t == typeof(object) || t == typeof(Object) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || ns.StartsWith("UnityEngine") || ns == "TMPro";
    }

    // Fills the empty serialized fields of a project object as its scene or asset file would.
    void Fill(Object owner, bool asset, int depth)
    {
        var taken = new List<Object>();
        for (var t = owner.GetType(); !IsEngine(t); t = t.BaseType)
        {
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                var value = f.GetValue(owner);
                // An array of references made with its length in code: each empty entry is filled, as the scene's entries.
                if (value is Object[] array && !f.IsInitOnly && depth < MaxDepth)
                {
                    for (int i = 0; i < array.Length; i++)
                        array[i] = array[i] != null ? array[i] : Make(f, f.FieldType.GetElementType(), " " + i, t, owner, asset, depth, taken);
                    continue;
                }
                // A list of references the scene holds entries in (Counts).
                if (Counts.TryGetValue(t.Name + "." + f.Name, out var count) && depth < MaxDepth)
                {
                    var list = (System.Collections.IList)(value ?? Activator.CreateInstance(f.FieldType));
                    for (int i = list.Count; i < count; i++)
                        list.Add(Make(f, f.FieldType.GetGenericArguments()[0], " " + i, t, owner, asset, depth, taken));
                    f.SetValue(owner, list);
                    continue;
                }
                // A list of serializable records (an asset's table read from its JSON): each record's empty references
                // are filled as that record's entry ("Record.field i").
                if (value is System.Collections.IList records && !f.IsInitOnly && depth < MaxDepth)
                {
                    for (int i = 0; i < records.Count; i++)
                        FillRecord(records[i], " " + i, owner, asset, depth, taken);
                    continue;
                }
                if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || (value is Object o ? o != null : value != null))
                    continue;
                var made = !typeof(Object).IsAssignableFrom(f.FieldType) ? Values.GetValueOrDefault(t.Name + "." + f.Name) ?? Plain(f.FieldType)
                    : depth < MaxDepth ? Make(f, f.FieldType, "", t, owner, asset, depth, taken) : null;
                if (made == null)
                    continue;
                f.SetValue(owner, made);
                if (made is Object m)
                    taken.Add(m);
            }
        }
        Set(owner.GetType().Name, "", owner, owner);
        Wire(owner);
    }

    void FillRecord(object record, string entry, Object owner, bool asset, int depth, List<Object> taken)
    {
        if (record == null || record is Object || !record.GetType().IsDefined(typeof(SerializableAttribute), false))
            return;
        foreach (var f in record.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            if (typeof(Object).IsAssignableFrom(f.FieldType) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && f.GetValue(record) as Object == null)
                f.SetValue(record, Make(f, f.FieldType, entry, f.DeclaringType, owner, asset, depth, taken));
        }
    }

    static void Wire(Object owner)
    {
        foreach (var wire in Wires)
        {
            var names = wire.Key.Split('.');
            var to = wire.Value.Split('.');
            var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            if (owner.GetType().Name != names[0] || !((names.Length == 2 ? owner : Member(owner, names[1], null, owner)) is Object source) || source == null)
                continue;
            // A child object: its component that has the event.
            source = source is GameObject go ? go.GetComponents<Component>().First(c => c.GetType().GetMember(names[names.Length - 1], flags).Length > 0) : source;
            var member = source.GetType().GetMember(names[names.Length - 1], flags).FirstOrDefault();
            var e = (member as FieldInfo)?.GetValue(source) ?? (member as PropertyInfo)?.GetValue(source);
            // An event field the source is not yet filled in is made, as its empty serialized value.
            if (e == null && member is FieldInfo field)
                field.SetValue(source, e = Plain(field.FieldType));
            (e as UnityEngine.Events.UnityEventBase)?.AddPersistentListener(to.Length == 1 ? owner : (Object)Member(owner, to[0], null, owner), to[to.Length - 1]);
        }
    }

    // What Unity's serializer gives an empty field: "" for a string, an empty list or array, a new serializable object.
    static object Plain(Type type)
    {
        if (type == typeof(string))
            return "";
        if (type.IsArray)
            return Array.CreateInstance(type.GetElementType(), 0);
        bool list = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
        bool serializable = type.IsClass && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false)
            && !(type.Namespace ?? "").StartsWith("System") && type.GetConstructor(Type.EmptyTypes) != null;
        return list || serializable ? Activator.CreateInstance(type) : null;
    }

    // A scene object (a child named after the field, or the scene's one instance of a shared class), a prefab
    // (made once, outside the scene) or an asset for an empty reference field.
    Object Make(FieldInfo f, Type type, string entry, Type declaring, Object owner, bool asset, int depth, List<Object> taken)
    {
        // A font the scene names: a blank one of its own.
        if (type == typeof(TMP_FontAsset))
        {
            var font = ScriptableObject.CreateInstance<TMP_FontAsset>();
            font.name = f.Name;
            return font;
        }
        if (typeof(ScriptableObject).IsAssignableFrom(type))
            return type.IsAbstract ? null : Asset(type);
        // An image the scene names (a placeholder, an icon): a blank sprite.
        if (type == typeof(Sprite))
            return Sprite.Create(Texture2D.whiteTexture, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
        // A render texture asset, of the size Unity gives a new one.
        if (type == typeof(RenderTexture))
            return new RenderTexture(256, 256, 24);
        // A material the scene names: a blank one.
        if (type == typeof(Material))
            return new Material(Shader.Find("Standard"));
        var key = declaring.Name + "." + f.Name;
        var field = key;
        if (OwnObjectFields.Contains(key) && owner is Component own)
            return own.GetComponent(type);
        var names = FieldObjects.TryGetValue(key + entry, out var listed) || FieldObjects.TryGetValue(key, out listed) ? listed : new string[0];
        if (names == null)
            return null;
        // A component field whose listed first class derives from the field's type holds that class.
        var components = names?.Where(n => !n.Contains('/')).Select(FindType).Where(t => t != null).ToList() ?? new List<Type>();
        if (components.Count > 0 && components[0] != type && type.IsAssignableFrom(components[0]))
        {
            type = components[0];
            components.RemoveAt(0);
        }
        key += entry;
        var header = f.GetCustomAttribute<HeaderAttribute>()?.header ?? "";
        bool prefab = owner is ScriptableObject || PrefabFields.Contains(key) || NamedPrefab(f.Name + " " + header);
        if (prefab && prefabs.TryGetValue(key, out var cached) && cached != null)
            return cached;
        var parent = prefab ? PrefabRoot : ((Component)owner).transform;
        // A scene object under a 3D object is a 3D object too.
        var world = !prefab && !(parent is RectTransform);
        Object made;
        if (type == typeof(GameObject))
        {
            // Its parts all held before each is filled, so that they can be joined.
            var go = NewObject(f.Name + entry, parent, !world);
            foreach (var component in components.Select(go.AddComponent).ToList())
                Fill(component, asset || prefab, depth + 1);
            made = go;
        }
        else if (typeof(Component).IsAssignableFrom(type) && (type = type.IsAbstract ? concrete.GetValueOrDefault(type) : type) != null)
        {
            // The project's own classes are shared, but not the scroller stand-in compiled with it (each list has its own).
            if (!asset && !prefab && !OwnFields.Contains(key) && (type.Assembly != typeof(Host).Assembly && type.Namespace != "EnhancedUI.EnhancedScroller" || SharedStandIns.Contains(type.Name)))
            {
                var shared = parts.FirstOrDefault(p => p != null && type.IsInstanceOfType(p) && !taken.Contains(p));
                if (shared != null)
                    return Set(field, entry, shared, owner);
            }
            // A Transform field of a UI object holds a UI child (with a RectTransform), as in the scene.
            var ui = !world && type.Namespace != "UnityEngine" || type == typeof(RectTransform) || type == typeof(Transform) && parent is RectTransform;
            var c = NewObject(f.Name + entry, parent, ui).AddComponent(type);
            if (!asset && !prefab)
                parts.Add(c);
            Fill(c, asset || prefab, depth + 1);
            foreach (var component in components)
                Fill(c.gameObject.AddComponent(component), asset || prefab, depth + 1);
            made = c;
        }
        else
            return null;
        // "child/A+B": a child of that name holding A and B (what the code finds with GetComponentInChildren); "a/b/A" a
        // child b of a child a.
        foreach (var child in names?.Where(n => n.Contains('/')) ?? Enumerable.Empty<string>())
        {
            var holder = (made as GameObject ?? ((Component)made).gameObject).transform;
            foreach (var name in child.Substring(0, child.LastIndexOf('/')).Split('/'))
                holder = holder.Find(name) ?? NewObject(name, holder, !world).transform;
            foreach (var component in child.Substring(child.LastIndexOf('/') + 1).Split('+').Select(FindType))
                Fill(holder.gameObject.AddComponent(component), asset || prefab, depth + 1);
        }
        if (prefab)
            prefabs[key] = made;
        else if (HiddenFields.Contains(key))
            (made as GameObject ?? ((Component)made).gameObject).SetActive(false);
        return Set(field, entry, made, owner);
    }

    // Sets the Members of key (then of key + entry) on the object made for it (a GameObject's "@path" is from it).
    static Object Set(string key, string entry, Object made, Object owner)
    {
        foreach (var setting in (Members.GetValueOrDefault(key) ?? new string[0]).Concat(entry.Length > 0 ? Members.GetValueOrDefault(key + entry) ?? new string[0] : new string[0]))
            Apply(setting, made, made is GameObject ? made : owner);
        return made;
    }

    // "member=value" set on the object, the member a path from it.
    static void Apply(string setting, Object made, Object owner)
    {
        var at = setting.IndexOf('=');
        var path = setting.Substring(0, at).Split('.');
        object target = made;
        for (int i = 0; i < path.Length - 1; i++)
            target = Member(target, path[i], null, owner);
        Member(target, path[path.Length - 1], setting.Substring(at + 1), owner);
    }

    // A prefab from the text of its bundle (the Addressables stand-in's PrefabBuilder), kept with the scene's prefabs.
    // A line an object or a setting: "path: A+B" an object at that path from the root (the first line's object) holding
    // A and B, "path: member=value" a member set on it as in Members ("@path" there is another object of the prefab, or
    // its component of the member's type); a line starting with '#' is a comment. Then each component's empty references
    // are filled as its prefab would hold them.
    GameObject Bundle(string text)
    {
        var objects = new Dictionary<string, GameObject>();
        GameObject root = null;
        foreach (var line in text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")))
        {
            var at = line.IndexOf(": ", StringComparison.Ordinal);
            if (at < 0)
                throw new FormatException("a bundle line is \"<path>: <classes or member=value>\": " + line);
            var path = line.Substring(0, at);
            var parent = path.LastIndexOf('/');
            if (!objects.TryGetValue(path, out var go))
            {
                if (parent < 0 && root != null)
                    throw new FormatException("a bundle holds one root: " + line);
                objects[path] = go = NewObject(path.Substring(parent + 1), parent < 0 ? PrefabRoot : objects[path.Substring(0, parent)].transform, false);
                root = root ?? go;
            }
            var item = line.Substring(at + 2).Trim();
            if (item.Contains('='))
                Apply(item, go, root);
            else
            {
                foreach (var type in item.Split('+').Select(n => FindType(n) ?? throw new FormatException("class " + n + " is not in the build")))
                    go.AddComponent(type);
            }
        }
        foreach (var c in root.GetComponentsInChildren<Component>(true))
            Fill(c, true, 1);
        return root;
    }

    // A field or property of target, else the component of its object of that class, else its child at that path; with a
    // value, set to it.
    static object Member(object target, string name, string value, Object owner)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        FieldInfo f = null;
        for (var t = target.GetType(); f == null && t != null; t = t.BaseType)
            f = t.GetField(name, flags);
        var p = f == null ? target.GetType().GetProperty(name, flags) : null;
        if (f == null && p == null)
        {
            var go = target as GameObject ?? ((Component)target).gameObject;
            return (object)go.GetComponents<Component>().FirstOrDefault(c => c.GetType().Name == name) ?? go.transform.Find(name)?.gameObject;
        }
        if (value == null)
            return f != null ? f.GetValue(target) : p.GetValue(target);
        var v = Parse(value, f?.FieldType ?? p.PropertyType, value == "@" && target is Component c ? c.gameObject : owner);
        if (f != null)
            f.SetValue(target, v);
        else
            p.SetValue(target, v);
        return v;
    }

    // Scene text as the member's type: "@a.b/c" the object at the owner's member path a.b (a field, or its object's component
    // of that class), or at its child c (in a bundle or a GameObject, "@path" the object at that path; "@" the member's own
    // object), or its component of the type; a number or a layer name for an int, layer names for a mask, a name for a blank
    // material, a name for an enum, "x y z" for a vector ("x y" for a Vector2), "centre size" for bounds, a box's size for a
    // mesh; an array's entries split by commas.
    static object Parse(string text, Type type, Object owner)
    {
        if (type.IsArray)
        {
            var items = text.Split(',');
            var array = Array.CreateInstance(type.GetElementType(), items.Length);
            for (int i = 0; i < items.Length; i++)
                array.SetValue(Parse(items[i], type.GetElementType(), owner), i);
            return array;
        }
        if (text.StartsWith("@"))
        {
            var at = text.IndexOf('/');
            var from = owner as GameObject ?? text.Substring(1, (at < 0 ? text.Length : at) - 1).Split('.').Aggregate((object)owner, (o, m) => Member(o, m, null, owner));
            var part = (from as GameObject ?? ((Component)from).gameObject).transform;
            part = at < 0 ? part : part.Find(text.Substring(at + 1));
            return type == typeof(GameObject) ? part.gameObject : (object)part.GetComponent(type);
        }
        if (type == typeof(string))
            return text;
        if (type == typeof(int))
            return int.TryParse(text, out var n) ? n : LayerMask.NameToLayer(text);
        if (type == typeof(LayerMask))
            return (LayerMask)LayerMask.GetMask(text.Split(','));
        if (type == typeof(Material))
            return new Material(Shader.Find("Standard")) { name = text };
        if (type == typeof(bool))
            return bool.Parse(text);
        if (type.IsEnum)
            return Enum.Parse(type, text);
        var v = text.Split(' ').Select(x => float.Parse(x, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
        if (type == typeof(Vector2))
            return new Vector2(v[0], v[1]);
        if (type == typeof(Bounds))
            return new Bounds(new Vector3(v[0], v[1], v[2]), new Vector3(v[3], v[4], v[5]));
        if (type == typeof(Mesh))
            return new Mesh { vertices = Enumerable.Range(0, 8).Select(i => new Vector3(((i & 1) - 0.5f) * v[0], ((i >> 1 & 1) - 0.5f) * v[1], ((i >> 2 & 1) - 0.5f) * v[2])).ToArray() };
        return new Vector3(v[0], v[1], v[2]);
    }

    static bool NamedPrefab(string names) => names.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0 || names.IndexOf("perfab", StringComparison.OrdinalIgnoreCase) >= 0;

    // The one instance of an asset type: its own static Instance where it has one, else one made in this run.
    public T Asset<T>() where T : ScriptableObject => (T)Asset(typeof(T));

    ScriptableObject Asset(Type type)
    {
        if (assets.TryGetValue(type, out var so) && so != null)
            return so;
        var instance = type.GetProperties(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)
            .FirstOrDefault(p => p.Name == "Instance" && type.IsAssignableFrom(p.PropertyType));
        so = instance?.GetValue(null) as ScriptableObject;
        if (so == null)
        {
            so = ScriptableObject.CreateInstance(type);
            so.name = type.Name;
        }
        assets[type] = so;
        Fill(so, true, 0);
        return so;
    }

    // An asset that an asset's data names by its class (AuthoringFactorySO's AnimationCurveSO): the one instance of it.
    Object NamedAsset(string name, Type type)
    {
        var t = FindType(name);
        return t != null && type.IsAssignableFrom(t) && typeof(ScriptableObject).IsAssignableFrom(t) && !t.IsAbstract ? Asset(t) : null;
    }

    // The roots of the active scene, then those kept across loads (DontDestroyOnLoad), but not the prefabs.
    IEnumerable<GameObject> Roots()
    {
        return SceneManager.GetActiveScene().GetRootGameObjects()
            .Concat(PrefabRoot.gameObject.scene.GetRootGameObjects().Where(g => g != prefabRoot));
    }

    // An object by its path from its scene root, e.g. "ProjectLoadSceneView/loginButton"; "name#1" is the second of
    // the objects of that name.
    public GameObject Find(string path)
    {
        Transform t = null;
        foreach (var part in (path ?? "").Trim('/').Split('/'))
        {
            int n = 0, at = part.LastIndexOf('#');
            var name = at > 0 && int.TryParse(part.Substring(at + 1), out n) ? part.Substring(0, at) : part;
            t = (t == null ? Roots().Select(g => g.transform) : t.Cast<Transform>()).Where(c => c.name == name).Skip(n).FirstOrDefault();
            if (t == null)
                return null;
        }
        return t.gameObject;
    }

    // The object at path if the user can see it; otherwise says why not.
    GameObject Shown(string path)
    {
        var go = Find(path);
        if (go != null && go.activeInHierarchy)
            return go;
        Out.WriteLine(go == null ? "no object at " + path : path + " is not shown");
        return null;
    }

    // A mouse click (left, or the given button): pointer events through the EventSystem, and the button and position as
    // Input reads them. "path @x,y" clicks on path at that screen point, "path @other" where the object at other shows;
    // the mouse moves there first. "path xN" taps N times quickly, a frame apart (clicks in successive frames make a
    // double click).
    public bool Click(string path, PointerEventData.InputButton button = PointerEventData.InputButton.Left, int clicks = 1)
    {
        var repeat = path.LastIndexOf(" x", StringComparison.Ordinal);
        if (repeat > 0 && int.TryParse(path.Substring(repeat + 2), out var times))
        {
            path = path.Substring(0, repeat);
            clicks = times;
        }
        var go = Target(path, out var point, out var moved);
        if (go == null)
            return false;
        if (moved)
        {
            EventSystem.PointerMove(point, go);
            Settle();
        }
        for (int i = 0; i < clicks; i++)
        {
            Input.SetMousePosition(point);
            Input.SetMouseButton((int)button, true);
            EventSystem.PointerDown(go, point, button);
            EventSystem.PointerUp(go);
            Host.Frame();
            Input.SetMouseButton((int)button, false);
        }
        Settle();
        return true;
    }

    // The object at "path [@x,y | @other]" and the screen point it is given (where the object shows, or the point after
    // @: a UI object shows at its position, another where the main camera sees it); null if it isn't shown.
    GameObject Target(string path, out Vector2 point, out bool at)
    {
        var cut = path.LastIndexOf(" @", StringComparison.Ordinal);
        var go = Shown(cut < 0 ? path : path.Substring(0, cut));
        point = go == null ? Vector2.zero : ScreenPoint(go);
        at = cut >= 0;
        if (go == null || !at)
            return go;
        var xy = path.Substring(cut + 2).Split(',');
        if (xy.Length == 2 && float.TryParse(xy[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var x)
            && float.TryParse(xy[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var y))
        {
            point = new Vector2(x, y);
            return go;
        }
        point = ScreenPoint(Find(path.Substring(cut + 2)) ?? throw new ArgumentException("no object at " + path.Substring(cut + 2)));
        return go;
    }

    static Vector2 ScreenPoint(GameObject go) => go.transform is RectTransform ? (Vector2)go.transform.position : (Vector2)Camera.main.WorldToScreenPoint(go.transform.position);

    // The user's drag: the button pressed on an object, the pointer moved over objects 10 pixels a frame (a drag takes
    // hold at the first step, just past the threshold, as a hand's does), then released over the last one.
    GameObject over;

    public bool Press(string path)
    {
        var go = Target(path, out var point, out _);
        if (go == null)
            return false;
        InFrame(() => EventSystem.PointerMove(point, go));
        InFrame(() => EventSystem.PointerDown(go, point));
        over = go;
        Settle();
        return true;
    }

    public bool Move(string path)
    {
        var go = Target(path, out var point, out _);
        if (go == null)
            return false;
        var from = EventSystem.pointer.position;
        var steps = Math.Max(1, (int)Math.Ceiling((point - from).magnitude / 10f));
        for (int i = 1; i <= steps; i++)
        {
            var at = from + (point - from) * ((float)i / steps);
            InFrame(() => EventSystem.PointerMove(at, go));
        }
        over = go;
        Settle();
        return true;
    }

    public void Release()
    {
        InFrame(() => EventSystem.PointerUp(over));
        Settle();
    }

    // Runs one frame with the input delivered in its Update phase, as Unity's EventSystem sends events from its Update:
    // after the fixed step, before the scripts' Update.
    public static void InFrame(Action input)
    {
        Action hook = null;
        hook = () =>
        {
            Host.Update -= hook;
            input();
        };
        Host.Update += hook;
        Host.Frame();
    }

    static PropertyInfo TextOf(Type type) => type.GetProperties(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(p => p.Name == "text" && p.PropertyType == typeof(string));

    // Typing into an input field: a click focuses it, each character changes its text, leaving it ends the edit.
    public bool TypeInto(string path, string text)
    {
        var go = Shown(path);
        var field = go == null ? null : go.GetComponents<Selectable>().FirstOrDefault(s => TextOf(s.GetType())?.CanWrite == true);
        if (field == null)
        {
            if (go != null)
                Out.WriteLine("no input field at " + path);
            return false;
        }
        EventSystem.Click(go);
        for (int i = text.Length == 0 ? 0 : 1; i <= text.Length; i++)
            TextOf(field.GetType()).SetValue(field, text.Substring(0, i));
        if (EventSystem.current != null)
            EventSystem.current.SetSelectedGameObject(null);
        Settle();
        return true;
    }

    // Presses the keys (held together as in "LeftControl+C") for a frame, then releases them.
    public void Key(string keys)
    {
        var codes = keys.Split('+').Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k, true)).ToArray();
        foreach (var k in codes)
            Input.SetKey(k, true);
        Host.Frame();
        foreach (var k in codes.Reverse())
            Input.SetKey(k, false);
        Settle();
    }

    // The mouse wheel turned over the object: "path amount", the scroll delta (negative moves a list down, a unit a unit).
    public bool Scroll(string arg)
    {
        var at = arg.LastIndexOf(' ');
        var go = Shown(arg.Substring(0, at));
        if (go == null)
            return false;
        EventSystem.Scroll(go, new Vector2(0, float.Parse(arg.Substring(at + 1), System.Globalization.CultureInfo.InvariantCulture)));
        Settle();
        return true;
    }

    // Completes the sign-in stand-in's browser login as the user.
    public void Login(string user)
    {
        Vallerio.Passport.OpenIDConnectAdapter.CompleteLogin(user);
        Settle();
    }

    // The hierarchy in place of a screen: indented names, [inactive], and the texts shown; a 3D object shown by its path
    // says where it stands in the world.
    public string Show(string path = null)
    {
        var text = new StringBuilder();
        foreach (var go in path == null ? Roots() : new[] { Find(path) ?? throw new ArgumentException("no object at " + path) })
            Describe(go, 0, text, path != null);
        return text.ToString();
    }

    static void Describe(GameObject go, int depth, StringBuilder text, bool placed = false)
    {
        text.Append(' ', depth * 2).Append(go.name);
        if (!go.activeSelf)
            text.Append(" [inactive]");
        if (placed && !(go.transform is RectTransform))
            text.Append(" [at ").Append(go.transform.position).Append(", turned ").Append(go.transform.eulerAngles).Append(", scaled ").Append(go.transform.lossyScale).Append(']');
        foreach (var c in go.GetComponents<Component>())
        {
            if (TextOf(c.GetType())?.GetValue(c) is string s && s.Length > 0)
                text.Append(" \"").Append(s.Replace("\n", "\\n")).Append('"');
            // An image shown other than a blank placeholder: its size.
            if (c is Graphic g && g.mainTexture != null && g.mainTexture != Texture2D.whiteTexture)
                text.Append(" [image ").Append(g.mainTexture.width).Append('x').Append(g.mainTexture.height).Append(']');
        }
        text.AppendLine();
        foreach (Transform child in go.transform)
            Describe(child.gameObject, depth + 1, text);
    }
}
