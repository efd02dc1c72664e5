/*
 * Wires the scene's editor UI panels to the shared view model and interaction state. Start looks
 * up the child panels, hides the grid creator and then binds events, because binding uses the
 * references found first. An object-list tap creates an object and shows the current gizmo, the
 * grid button toggles the grid creator, and hierarchy selections go to the view model.
 */
using ContentStudio;
using ExtensionUtils;
using VallerioUtils;
using UnityEngine;
using UnityEngine.UI;
using GameObjectExtensions;

namespace Vallerio.SpaceMaker
{
    public class UIBehaviour : InjectorBehaviour
    {
        [DI(DIScope.Scene, component: DIComponent.Gizmo)]
        private UIViewModel UIViewModel { get; }

        [DI(DIScope.Scene, component: DIComponent.Gizmo)]
        private InteractionEnv InteractionEnv { get; }

        // temp
        [SerializeField] private Button tempLoadButton; // 목록 불러옴
        [SerializeField] private Button tempCreateGridUIButton; // 그리드 생성 UI 띄[]
        private ObjectListUIBehaviour objectListUI;
        private HierarchyUIBehaviour hirearchyUI;
        private GridCreatorUI gridCreatorUI;
        private GizmoControl gizmoControl;

        private void Start()
        {
            GetComponent();
            SetupUI();
            EventBinding();
        }

        /// <summary>
        /// Removes the object-list observer and the two button listeners added in EventBinding.
        /// </summary>
        private void OnDestroy()
        {
            objectListUI.OnTapObject.RemoveAllObserver(this);
            tempLoadButton.onClick.RemoveAllListeners();
            tempCreateGridUIButton.onClick.RemoveAllListeners();
        }

        private void OnEnable()
        {
            // Paired with RemoveAllObserver(this) in OnDisable, so the selection is observed only
            // while the component is enabled.
            this.InteractionEnv.SelectedComponent.AddObserver(this, OnSelectedComponent);
        }

        private void OnDisable()
        {
            this.InteractionEnv.SelectedComponent.RemoveAllObserver(this);
        }

        private void OnSelectedComponent(BaseComponent component)
        {
            if (component == null)
            {
                return;
            }
            ExtendType.Gizmo.In(component.SupprtedExtends);
        }

        private void GetComponent()
        {
            // Each lookup searches this object and its children; a missing panel leaves its field
            // null.
            objectListUI = GetComponentInChildren<ObjectListUIBehaviour>();
            hirearchyUI = GetComponentInChildren<HierarchyUIBehaviour>();
            gridCreatorUI = GetComponentInChildren<GridCreatorUI>();
            gizmoControl = GetComponentInChildren<GizmoControl>();
        }

        private void SetupUI()
        {
            gridCreatorUI.gameObject.SetActive(false);
        }

        private void EventBinding()
        {
            objectListUI.OnTapObject.AddObserver(this, (int? buttonIndex) =>
            {
                // The object is created first, then GizmoBase.CreateOnCreateObject gets
                // InteractionEnv, then the gizmo for CurrentGizmoType.Value is shown.
                if (buttonIndex != null)
                {
                    var index = (int)buttonIndex;
                    UIViewModel.CreateObject(index);
                    GizmoBase.CreateOnCreateObject(InteractionEnv);
                    gizmoControl.ShowCurrentGizmoType(InteractionEnv.CurrentGizmoType.Value);
                }

            });

            tempLoadButton.onClick.AddListener(() =>
            {
                objectListUI.SetupConfiguration(UIViewModel.GetModelCount);
            });

            if (gridCreatorUI != null)
            {
                tempCreateGridUIButton.onClick.AddListener(() =>
            {
                var obj = gridCreatorUI.gameObject;
                obj.SetActive(!obj.activeSelf);
            });

                // Assignment replaces any earlier handler; the panel closes after the grid is
                // created.
                gridCreatorUI.OnCreateGridObject = (gridInfo) =>
                {
                    UIViewModel.CreateGrid(gridInfo); // 그리드 좌표 맞추기
                    gridCreatorUI.gameObject.SetActive(false); //닫기
                };
            }

            hirearchyUI.OnSelectionChanged.AddObserver(this, (Transform transform) =>
            {
                // Null selections are ignored; any other transform is forwarded to the view model.
                if (transform == null)
                {
                    return;
                }
                
                UIViewModel.HierarchyObjectSelected(transform);
            });
        }
    }
}
