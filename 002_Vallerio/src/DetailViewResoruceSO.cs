/*
 * Holds a list of detail-view resources and builds UI from it: one side-menu title view per
 * resource, and one detail view per resource keyed by its ViewType. InstantiateDetailViews must
 * run before SelectedSideMenu or allSpaceDetailView, since both read the dictionary it fills. The
 * built views are kept in collections on the asset itself, so every user of this asset shares
 * them.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class DetailViewResource
{
    public int tag;
    public ViewType type;
    public string title;
    public Sprite titileImage;
    public GameObject detailPrefabs;

    public enum ViewType
    {
        Dashboard,
        AllSpace,
        User
    }
}

[CreateAssetMenu(fileName = "DetailViewResoruce", menuName = "ScriptableObjects/DetailViewResoruceSO", order = 1)]
public class DetailViewResoruceSO : ScriptableObject
{
    [SerializeField]
    private List<DetailViewResource> resource;

    [SerializeField]
    private GameObject sideMenuTitleViewPerfab;

    private Transform detailBackgroundView;

    public readonly List<SideMenuTitleView> sideMenuView = new List<SideMenuTitleView>();
    public readonly Dictionary<DetailViewResource.ViewType, DetailView> detailView = new Dictionary<DetailViewResource.ViewType, DetailView>();

    /// <summary>
    /// Throws KeyNotFoundException when no AllSpace view was built, and yields null if the stored
    /// view is not an AllSpaceDetailView.
    /// </summary>
    internal AllSpaceDetailView allSpaceDetailView => detailView[DetailViewResource.ViewType.AllSpace] as AllSpaceDetailView;

    public void SelectedSideMenu(DetailViewResource.ViewType oldViewType, DetailViewResource.ViewType newViewType)
    {
        // If the old and new types are the same, the view is switched off and straight back on, so
        // it ends up active.
        detailView[oldViewType].gameObject.SetActive(false);
        detailView[newViewType].gameObject.SetActive(true);
    }

    public List<SideMenuTitleView> InstantiateSideMenuViews(Transform parentView, bool isReset = false)
    {
        // Without isReset, the cached list is returned untouched; it stays empty until a reset
        // call has built it.
        if(isReset)
        {
            sideMenuView.Clear();
            resource.ForEach((DetailViewResource r) =>
            {
                var go = Instantiate(sideMenuTitleViewPerfab, parentView);
                var view = go.GetComponent<SideMenuTitleView>();
                view.Configuration(r);

                sideMenuView.Add(view);
            });
        }

        return sideMenuView;
    }

    public Dictionary<DetailViewResource.ViewType, DetailView> InstantiateDetailViews(Transform parentView)
    {
        detailView.Clear();
        detailBackgroundView = parentView;
        resource.ForEach((DetailViewResource r) =>
        {
            GameObject instanceObj = Instantiate(r.detailPrefabs, parentView);
            instanceObj.name = r.title;
            instanceObj.SetActive(false);

            // Views are created inactive and named after their title. Dictionary.Add throws
            // ArgumentException if two resources share a type. A prefab without the matching
            // component gives null from GetComponent, so the Configuration call throws.
            switch (r.type)
            {
                case DetailViewResource.ViewType.Dashboard:
                    var dashboardDetailView = instanceObj.GetComponent<DashboardDetailView>();
                    dashboardDetailView.Configuration(r);
                    detailView.Add(r.type, dashboardDetailView);
                    break;

                case DetailViewResource.ViewType.User:
                    var userDetailView = instanceObj.GetComponent<UserDetailView>();
                    userDetailView.Configuration(r);
                    detailView.Add(r.type, userDetailView);
                    break;

                case DetailViewResource.ViewType.AllSpace:
                    var allSpaceDetailView = instanceObj.GetComponent<AllSpaceDetailView>();
                    allSpaceDetailView.Configuration(r);
                    detailView.Add(r.type, allSpaceDetailView);
                    break;
            }
        });

        return detailView;
    }
}
