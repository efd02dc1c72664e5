/*
 * Models one entry of a nested explorer tree, with parent and child links taken from the transform
 * hierarchy. Reactive flags carry selection, visibility, collapse and search state to the UI.
 * ShowChildren collapses and expands descendants and remembers which ones it hid. PlaceAbove,
 * PlaceBelow and PlaceToChildren reparent a dragged target: each renames the target for its new
 * parent first, then moves it.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Vallerio.SpaceMaker;
using Vallerio.SpaceMaker.Authoring;
using VallerioExtension;
using UniRx;
using UnityEngine;

public class ExplorerAsset : MonoBehaviour, ISearchable
{
    [HideInInspector]
    public ReactiveProperty<bool> IsSelected { get; set; } = new ReactiveProperty<bool>(false);
    [HideInInspector]
    public ReactiveProperty<bool> IsShow { get; private set; } = new ReactiveProperty<bool>(true);
    [HideInInspector]
    public ReactiveProperty<bool> IsChildClosed { get; private set; } = new ReactiveProperty<bool>(false);

    /// <summary>
    /// Holds only the descendants hidden by the last collapse, so expanding does not reveal items
    /// hidden by an inner collapse.
    /// </summary>
    private List<ExplorerAsset> collapsedChild = new List<ExplorerAsset>();

    [HideInInspector]
    public ReactiveProperty<bool> IsFound { get; set; } = new ReactiveProperty<bool>(false);

    private UniversalStateBroker universalStateBroker => UniversalStateBroker.Instance(gameObject);
    public ExplorerAsset Parent
    {
        get
        {
            // GetComponentsInParent includes this object's own component at index 0, so index 1 is
            // the nearest ancestor asset.
            var list = GetComponentsInParent<ExplorerAsset>();
            if (list.Length <= 1)
            {
                return null;
            }
            
            return list[1];
        }
    }

    /// <summary>
    /// An asset with two ancestor assets gets 3 − 2 = 1. One ancestor gives 0, and none gives -1.
    /// </summary>
    public int Depth => GetComponentsInParent<ExplorerAsset>().Length - 2;
    
    /// <summary>
    /// The index counts only siblings carrying ExplorerAsset, so it can differ from the transform
    /// sibling index.
    /// </summary>
    public int SiblingIndex => GetSiblingList().FindIndex(c => c == this);
    public bool HasChild => GetChildList().Count > 0;


    private List<ExplorerAsset> GetSiblingList()
    {
        var list = new List<ExplorerAsset>();
        for (int i = 0; i < Parent.transform.childCount; i++)
        {
            if (Parent.transform.GetChild(i).TryGetComponent<ExplorerAsset>(out ExplorerAsset sibling))
            {
                list.Add(sibling);    
            }
        }

        return list;
    }

    private List<ExplorerAsset> GetChildList()
    {
        // The result holds all descendants, not just direct children, and excludes inactive ones.
        return GetComponentsInChildren<ExplorerAsset>().Where(child => child != this).ToList();
    }
    
    private List<ExplorerAsset> GetParentsList()
    {
        var list = new List<ExplorerAsset>();
        // The list includes this asset itself, so the callers' Contains check blocks dropping a
        // target onto itself or onto any of its own descendants.
        return GetComponentsInParent<ExplorerAsset>().ToList();
    }

    public void SelectAssetOnClick()
    {
        var stateMachine = gameObject.GetComponent<StateMachine>();
        stateMachine.ForceSelected();
    }

    public void FocusAssetOnDoubleClick()
    {
        var stateMachine = gameObject.GetComponent<StateMachine>();
        stateMachine.ForceSelected();

        universalStateBroker.MoveAndLookAtGameObject(gameObject);
    }

    public void DestroyObject()
    {
        Destroy(gameObject);
    }

    public void ShowChildren(bool show)
    {
        IsChildClosed.Value = !show;
        
        if (!show)
        {
            //child 중 이 Asset과 Depth가 다르고 show라인이 다른 객체를 collapsed child 리스트에 담는다. 
            GetChildList().ForEach(child =>
            {
                // Only descendants still shown get hidden and recorded, so each one is restored
                // only if this collapse hid it.
                if (child.Depth > Depth && child.IsShow.Value != show)
                {
                    child.IsShow.Value = show;
                    collapsedChild.Add(child);
                }
            });
        }
        else
        {
            collapsedChild.ForEach(c => c.IsShow.Value = show);
            collapsedChild.Clear();
        }
    }

    /// <summary>
    /// target을 this와 같은 레벨로 이동
    /// </summary>
    public async void PlaceAbove(ExplorerAsset target)
    {
        // 최상위 객체 등 부모가 없는 경우는 연산을 수행하지 않음.
        if (Parent == null)
        {
            return;
        }

        // This check rejects the case where target is this asset or one of its ancestors.
        if (GetParentsList().Contains(target))
        {
            return;
        }

        NameUnder(Parent.transform, target);

        // transform.root has no parent, so this always moves target to the scene root for one
        // frame before its final placement.
        target.transform.SetParent(transform.root.parent);
        await UniTask.Yield();
        
        // The target is now out of the list, so inserting at this asset's index puts the target
        // just before it.
        target.transform.SetParent(Parent.transform);
        target.transform.SetSiblingIndex(transform.GetSiblingIndex());
    }

    public async void PlaceBelow(ExplorerAsset target)
    {
        // 최상위 객체의 경우는 연산을 수행하지 않음.
        if (Parent == null)
        {
            return;
        }
        
        if (GetParentsList().Contains(target))
        {
            return;
        }

        NameUnder(Parent.transform, target);

        // When this asset's children are expanded, the target becomes one of its children instead
        // of a following sibling.
        if (HasChild && !IsChildClosed.Value)
        {
            target.transform.SetParent(transform.root.parent);
            await UniTask.Yield();
            
            target.transform.SetParent(transform);

            //자식 리스트의 첫번째 객체는 -1, 나머지는 -2;
            var siblingIndex = GetSiblingList()[0].transform.GetSiblingIndex() - 1;
            siblingIndex = siblingIndex < 0 ? 0 : siblingIndex;
            
            target.transform.SetSiblingIndex(siblingIndex);
        }
        else
        {
            // 이 함수를 호출하고 바로 함수를 호출할 경우 Sibling Index의 값이 맞지 않아 Task를 사용함. 우선 Task를 통해 후처리.
            target.transform.SetParent(transform.root.parent);
            await UniTask.Yield();
            
            target.transform.SetParent(Parent.transform);
            // If this asset is at index 3, the target goes to 4, just after it.
            target.transform.SetSiblingIndex(transform.GetSiblingIndex() + 1);
        }
    }

    public void PlaceToChildren(ExplorerAsset target)
    {
        // 최상위 객체의 경우는 연산을 수행하지 않음.
        if (Parent == null)
        {
            return;
        }

        if (GetParentsList().Contains(target))
        {
            return;
        }

        NameUnder(transform, target);

        target.transform.SetParent(transform);
        // A collapsed parent is expanded so the new child is visible.
        if (IsChildClosed.Value)
        {
            ShowChildren(true);
        }
    }

    // The target's name is made unique against the new parent's children before the move; an item moved within its own
    // parent keeps its name, already unique there.
    private static void NameUnder(UnityEngine.Transform parent, ExplorerAsset target)
    {
        var name = target.transform.parent == parent ? target.name : target.GetComponent<StateMachine>().GetUniqueObjectNameFromParent(parent);
        target.GetComponent<PlacedAsset>().ChangeName(name);
    }

    public void Found(bool isFound)
    {
        // A forced notify makes subscribers react even when the value did not change.
        IsFound.SetValueAndForceNotify(isFound);
    }

    public string GetName()
    {
        return gameObject.name;
    }

    public void StopSearching()
    {
        // Re-sending the current visibility makes subscribers redraw without the search
        // highlighting.
        IsShow.SetValueAndForceNotify(IsShow.Value);
    }
}
