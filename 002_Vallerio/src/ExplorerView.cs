/*
 * Renders the explorer list. Init subscribes to the manager's asset list, and each new list
 * destroys all item views and builds one per asset. A shared guide line marks drop positions for
 * items, and a dim overlay blocks interaction.
 */
using System.Collections.Generic;
using System.Linq;
using VallerioUtils;
using UniRx;
using UnityEngine;

public class ExplorerView : MonoBehaviour
{
    public IInputBroker IInputBroker => InputBroker.Instance(this.gameObject);

    [SerializeField]
    private GameObject explorerItemPrefab = default;

    [SerializeField]
    private Transform content = default;

    [SerializeField]
    private Transform guideLine = default;
    
    [SerializeField]
    private SearchBehaviour searchBehaviour = default;

    [SerializeField]
    private GameObject dim = default;

    public void Init(HierarchyEventManager hierarchyEventManager)
    {
        // AddTo ties the subscription to this view, so it ends when the view is destroyed.
        hierarchyEventManager.ExplorerAssets.DistinctUntilChanged().Subscribe(UpdateView).AddTo(this);
        searchBehaviour.Init(hierarchyEventManager.transform);
    }

    public void UpdateView(List<ExplorerAsset> informations)
    {
        guideLine.gameObject.SetActive(false);
        // Inactive items are included, so hidden rows are cleared too.
        var items = content.GetComponentsInChildren<ExplorerItem>(true).ToList();
        items.ForEach(item => { Destroy(item.gameObject);});

        // A null list, sent when the manager is destroyed, leaves the view empty.
        if (informations == null)
        {
            return;
        }

        foreach (var information in informations)
        {
            var item = Instantiate(explorerItemPrefab, content);
            item.GetComponent<ExplorerItem>().SetExplorerModel(information, ShowGuideLine);
        }
    }

    public void SetViewInteractability(bool isDisable)
    {
        dim.SetActive(isDisable);
    }

    public void ShowGuideLine(float? y)
    {
        if (y == null)
        {
            guideLine.gameObject.SetActive(false);

            return;
        }

        guideLine.gameObject.SetActive(true);
        // Moving the guide line to the last sibling draws it above the items created after it.
        guideLine.SetAsLastSibling();
        guideLine.position = new Vector3(guideLine.position.x, y.Value, guideLine.position.z);
    }
}
