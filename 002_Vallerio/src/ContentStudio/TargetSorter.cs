using UnityEngine;
using UnityEngine.EventSystems;

namespace ContentStudio
{
/// <summary>
/// Each frame it raycasts from the canvas camera at the mouse, one target type at a time, and keeps
/// the bridge of the first hit.
/// </summary>
public class TargetSorter : MonoBehaviour
{
    [field: SerializeField]
    [field: DisplayWithoutEdit]
    public PointerEventBridgeComponent TargetBridge { get; private set; }

    Camera eventCamera;

    [SerializeField]
    SerializableDictionary<TargetType, LayerMask> targetLayerMap = new SerializableDictionary<TargetType, LayerMask>();

    bool isHit = false;

    void Awake()
    {
        // Requires a Canvas on the same object; the rays come from its worldCamera.
        eventCamera = GetComponent<Canvas>().worldCamera;
    }

    private void Update()
    {
        SortTargetObj();
    }

    private void SortTargetObj()
    {
        // TargetType values present in the map are tried in enum order. The first type with a
        // hit wins, and later types are not tested.
        foreach (TargetType targetType in System.Enum.GetValues(typeof(TargetType)))
        {
            if (!targetLayerMap.ContainsKey(targetType))
            {
                continue;
            }
            isHit = RaycastForTargetType(targetType, out RaycastHit hit);

            if (isHit)
            {
                // Null if the hit object has no bridge component.
                TargetBridge = hit.transform.gameObject.GetComponent<PointerEventBridgeComponent>();
                return;
            }
            else
            {
                // Cleared on each miss, so after a frame with no hits TargetBridge is null.
                TargetBridge = null;
            }
        }
    }

    private bool RaycastForTargetType(TargetType targetType, out RaycastHit raycastHit)
    {
        //ScreenPointToRay: 스크린 포인터는 화면의 픽셀 좌표계, 스크린 포인트를 뷰 포인트로 바꿔준다
        bool hit = Physics.Raycast(eventCamera.ScreenPointToRay(Input.mousePosition), out RaycastHit hitData, eventCamera.farClipPlane, GetValue(targetType));
        raycastHit = hitData;
        return hit;
    }

    /// <summary>
    /// A type missing from the map falls back to the Default layer.
    /// </summary>
    private LayerMask GetValue(TargetType targetType)//딕셔너리의 타겟타입에서 인자로 받은 targetType과 일치하는 값을 반환한다. 
    {
        if (!targetLayerMap.TryGetValue(targetType, out LayerMask layerMask))
        {
            return LayerMask.GetMask("Default");
        }
        return layerMask;
    }

}
}
