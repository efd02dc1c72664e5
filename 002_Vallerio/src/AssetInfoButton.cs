/*
 * Shows an asset's name as the button label and, when pressed, passes that asset's meta to
 * whatever onClick callback the owner assigned; presses before Configuration runs do nothing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Vallerio.SpaceMaker.Authoring;

public class AssetInfoButton : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI title;

    private AddressableAssetMetaResponse resourceMeta;
    public Action<AddressableAssetMetaResponse> onClick;

    public void OnClickButton()
    {
        if (resourceMeta != null)
        {
            onClick?.Invoke(resourceMeta);
        }
    }

    public void Configuration(AddressableAssetMetaResponse resourceMeta)
    {
        this.resourceMeta = resourceMeta;
        title.text = resourceMeta.name;
    }
}
