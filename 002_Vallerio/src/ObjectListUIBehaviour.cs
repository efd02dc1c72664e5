/*
 * Builds one GetObjectButton per model under a panel and turns each tap into an OnTapObject event
 * carrying that button's index.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using RuntimeInspectorNamespace;
using DG.Tweening;
using UnityEngine.EventSystems;

public class ObjectListUIBehaviour : InjectorBehaviour
{
    public VallerioUtils.Event<int?> OnTapObject = new VallerioUtils.Event<int?>();

    [SerializeField]
    private GameObject buttonPrefab;

    [SerializeField]
    private GameObject horizontalPanel;

    private bool isCreateButtons = false;

    private void Start()
    {
        var component = buttonPrefab.GetComponent<GetObjectButton>();
    }

    internal void SetupConfiguration(int modelCount)
    {
        if (isCreateButtons)
        {
            return;
        }

        // The flag is set before building, so later calls do nothing, even with a different
        // modelCount.
        isCreateButtons = true;

        InstantiateGO(modelCount, buttonPrefab, horizontalPanel.transform);
    }

    private List<GameObject> InstantiateGO(int modelCount, GameObject prefab, Transform parnet)
    {
        List<GameObject> buttonObjectList = new List<GameObject>();

        for (int i = 0; i < modelCount; ++i)
        {
            // Each button is spawned at the parent's position, and SetParent keeps that world
            // position by default.
            var obj = Instantiate(prefab, parnet.transform.position, Quaternion.identity);
            obj.transform.SetParent(parnet);

            GetObjectButton component = obj.GetComponent<GetObjectButton>();
            // Button i gets tag i and title "i", e.g. modelCount 3 gives buttons 0, 1 and 2.
            component.SetupConfiguration(i, $"{i}");
            // Assignment replaces any handler already on the button.
            component.OnTapButton = OnTapButton;

            buttonObjectList.Add(obj);
        }

        return buttonObjectList;
    }

    private void OnTapButton(int tag, PointerEventData eventData)
    {
        OnTapObject?.DirectInvoke(tag);
    }
}
