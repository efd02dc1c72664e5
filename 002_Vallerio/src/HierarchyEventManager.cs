/*
 * Publishes the asset list under this object, at most once per frame, after waiting one frame for
 * reparenting to settle.
 */
using UnityEngine;
using System.Collections.Generic;
using UniRx;
using Cysharp.Threading.Tasks;
using System.Linq;

public class HierarchyEventManager: MonoBehaviour
{
    public ReactiveProperty<List<ExplorerAsset>> ExplorerAssets { get; } = new ReactiveProperty<List<ExplorerAsset>>(new List<ExplorerAsset>());
    
    /// <summary>
    /// The field is static, so the once-per-frame limit is shared by every manager instance.
    /// </summary>
    private static int previousFrame = -1;

    private void Start()
    {
        var explorerView = FindObjectOfType<ExplorerView>();
        if(explorerView != null)
        {
            explorerView.Init(this);
        }
    }

    public async void UpdateExplorer()
    {
        if (previousFrame != Time.frameCount)
        {
            previousFrame = Time.frameCount;

            await UniTask.Yield();
    
            var explorerItems = GetComponentsInChildren<ExplorerAsset>().ToList();
            // The first component found is dropped, so the top entry does not appear in its own
            // list.
            explorerItems.RemoveAt(0);

            ExplorerAssets.Value = explorerItems;
        }
    }

    private void OnDestroy()
    {
        // Sending null makes ExplorerView clear its items.
        ExplorerAssets.SetValueAndForceNotify(null);
    }
}
