/*
 * Holds the studio screen's shared state as events: the side menu model, the selected page type, a
 * pair of previous and new page types, and the latest space action. Each selection on
 * OnSelectedSideMenu becomes a pair whose first value is the pair's earlier Second.
 * FlipTheSideMenuState changes the one shared SideMenuModel and posts that same instance.
 */
using VallerioUtils;
using UnityEngine;

public class StudioSceneViewModel : Injector
{
    private readonly SideMenuModel sideMenuModel = new SideMenuModel(100, 260, SideMenuModel.State.Open);

    internal readonly Event<SideMenuModel> OnChangedSideMenuState;
    internal readonly Event<DetailViewResource.ViewType> OnSelectedSideMenu;
    internal readonly Event<DetailViewResource.ViewType, DetailViewResource.ViewType> OnChangedDertailViewTypes;
    internal readonly Event<AllSpaceDetailView.SpaceDetailAction> OnSpaceDetailAction;

    private StudioSceneViewModel()
    {
        OnChangedSideMenuState = new(sideMenuModel);
        OnSelectedSideMenu = new(DetailViewResource.ViewType.Dashboard);
        OnChangedDertailViewTypes = new(DetailViewResource.ViewType.Dashboard, DetailViewResource.ViewType.Dashboard);
        OnSpaceDetailAction = new(AllSpaceDetailView.SpaceDetailAction.None);

        Binding();
    }

    ~StudioSceneViewModel()
    {
        OnSelectedSideMenu.RemoveAllObserver(this);
    }

    private void Binding()
    {
        OnSelectedSideMenu.AddObserver(this, newViewType =>
        {
            OnChangedDertailViewTypes.DirectInvoke(OnChangedDertailViewTypes.Second, newViewType);
        });
    }

    public void FlipTheSideMenuState()
    {
        sideMenuModel.FlipTheSideMenuState();
        OnChangedSideMenuState.Post(sideMenuModel);
    }

    public void ShowUserInformation()
    {
        Debug.Log("Tap ShowUserInformation");
    }
}
