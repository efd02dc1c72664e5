/*
 * Wraps the inventory panel and a dim overlay. Configuration hands the asset catalogue and a
 * selection callback to InventoryView. SetViewInteractability shows the dim when isDisable is
 * true.
 */
using System;
using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using Vallerio.SpaceMaker;
using Vallerio.SpaceMaker.Authoring;
using Vallerio.SpaceMaker.Util;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ResourceManagerSystem.Service;

public class ToolBoxView : MonoBehaviour
{
    [SerializeField] private InventoryView inventoryView;
    [SerializeField] private GameObject ShopView;
    [SerializeField] private GameObject dim;

    public IInputBroker IInputBroker
    {
        get { return InputBroker.Instance(gameObject); }
    }

    public InventoryView InventoryView
    {
        get { return this.inventoryView; }
    }

    public void Configuration(Dictionary<string, List<AddressableAssetMetaResponse>> assets,
        Action<AddressableAssetMetaResponse> OnSelectedAsset)
    {
        bool wasActive = inventoryView.gameObject.activeSelf;
        if (!wasActive)
        {
            // Activating the object lets InventoryView's Awake run and set its scroller delegate
            // before Configuration reloads data. The earlier active state is restored afterwards.
            inventoryView.gameObject.SetActive(true);
        }

        inventoryView.OnSelectedAsset = OnSelectedAsset;
        inventoryView.Configuration(assets);
        inventoryView.gameObject.SetActive(wasActive);
    }

    public void SetViewInteractability(bool isDisable)
    {
        dim.SetActive(isDisable);
    }
}
