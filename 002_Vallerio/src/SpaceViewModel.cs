/*
 * Holds the events that the space views share through injection, and maps an EditType to an item
 * creator. Views post to and observe these events, so BottomMenuView, TopMenuView and SpaceView
 * talk only through this object. Only OnSpaceDetailAction is built with an argument,
 * SpaceDetailAction.None.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;
using VallerioUtils;
using VallerioXR.Place;


/// <summary>
/// SpaceView가 가지고 있는 ViewPoint, ItemSelect 상태를 유지하는 ViewModel Class
/// </summary>
public class SpaceViewModel : Injector
{
    internal readonly Event<AllSpaceDetailView.SpaceDetailAction> OnSpaceDetailAction;
    internal readonly Event<PlayStateItem> OnChangePlayState;
    internal readonly Event<int> OnChangeFloor;
    internal readonly Event<EditItemSO> OnSelectEditItem;
    internal readonly Event<EditItemSO> OnEditItemSOAction;

    /// <summary>
    /// The constructor is private; each event is created once here and the readonly fields never
    /// change afterwards.
    /// </summary>
    private SpaceViewModel()
    {
        OnSpaceDetailAction = new Event<AllSpaceDetailView.SpaceDetailAction>(AllSpaceDetailView.SpaceDetailAction.None);
        OnChangePlayState = new Event<PlayStateItem>();
        OnChangeFloor = new Event<int>();
        OnSelectEditItem = new Event<EditItemSO>();
        OnEditItemSOAction = new Event<EditItemSO>();
    }

    ~SpaceViewModel()
    {
    }

    /// <summary>
    /// Returns a new TagCreator for Tag and null for Memo, Measure, None or any other value, so
    /// callers must check for null, as SpaceView does before creating an item.
    /// </summary>
    public CustomizableItemCreator CreateCustomizableItemCreator(EditType type)
    {
        CustomizableItemCreator creator = null;
        switch (type)
        {
            case EditType.Tag :
                creator = new TagCreator();
                Debug.Log(string.Format("CreateCustomizableItemCreator: {0}", type));
                break;
            case EditType.Memo: 
            case EditType.Measure:
                Debug.Log(string.Format("TODO- CreateCustomizableItemCreator for \"{0}\" here", type));
                break;
            case EditType.None: break;
        }

        return creator;
    }
}
