/*
 * Studio screen: clicking an asset button item marks the button selected and places a new box
 * holding the first Figure prefab under the asset root.
 */
using UnityEngine;
using Vallerio.Settings;
using Vallerio.SpaceMaker;
using VallerioUtils;
using UnityEngine.Serialization;
using ContentStudio;

public class StudioView : InjectorBehaviour
{
    [SerializeField]
    private GameObject    assetButtonGameObject;  // AssetButtonView
    [SerializeField]
    private GameObject    assetRoot;              // Sequence에 올라간 에셋들 관리 게임오브젝트
    public GameObject     AssetRoot => assetRoot;
    private AssetButtonView assetButtonView;
    
    [SerializeField]
    private TwoDimensionalAssetsSO twoDimensionalAssetsSO;
    
    [Header("View")]
    [SerializeField]
    private GameObject    toolBarGameObject;  // Asset 관련 버튼 보유
    private ToolBarView toolBarView;
    
    /// <summary>
    /// Looked up again on each access through InSceneUniqueBehaviour.
    /// </summary>
    public Gizmo gizmo => VallerioUtils.InSceneUniqueBehaviour.Instance<Gizmo>(this.gameObject);
    
    private void Awake()
    {
        // Components are fetched in Awake, before EventBinding uses assetButtonView.
        assetButtonView = assetButtonGameObject.GetComponent<AssetButtonView>();
        toolBarView = toolBarGameObject.GetComponent<ToolBarView>();

        EventBinding();
    }

    private void EventBinding()
    {
        assetButtonView.OnClickItem = (item) =>
        {
            Debug.Log("assetButtonView.OnClickItem");
            assetButtonView.Selected();
            // The box goes under assetRoot and the figure under the box; GetPrefabs must return at
            // least one Figure prefab, or the [0] index throws.
            var parent = Instantiate(twoDimensionalAssetsSO.boxPrefab, assetRoot.transform);
            Instantiate(twoDimensionalAssetsSO.GetPrefabs(TwoDimensionalAssetGroup.Figure)[0], parent.transform);
        };
    }
}
