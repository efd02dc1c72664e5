/*
 * Drives the top menu bar: each of five buttons opens a dropdown whose items are built from one
 * menu enum, and picking an item closes the dropdown and raises the matching public Action with
 * that enum value. Clicking the button of the open dropdown closes it; any other click opens it
 * with fresh items aligned under the pressed button. A blocker below the bar sits behind the items
 * and closes the dropdown when clicked. Undo, Redo and Delete take their enabled state from the
 * injected RedoUndoScope and the state broker; View and Point items show indicators from delegates
 * the owner assigns.
 */
using System;
using DependencyInjector;
using Vallerio.SpaceMaker.RedoUndo;
using SpaceMakerExtensions;
using UnityEngine;
using UnityEngine.UI;

public class ProgramBarView : InjectorBehaviour
{
    /// <summary>
    /// Injected from the studio scene scope; read only when the Edit menu is built.
    /// </summary>
    [DI(DIScope.Scene, DIComponent.StudioScene)] RedoUndoScope RedoUndoScope { get; }

    public IInputBroker IInputBroker => InputBroker.Instance(gameObject);

    private enum ButtonType
    {
        Space,
        Edit,
        View,
        Point,
        Help
    }

    // Top menu
    [Header("MenuButtons")]
    [SerializeField] private Button spaceButton;

    [SerializeField] private Button editButton;
    [SerializeField] private Button viewButton;
    [SerializeField] private Button poinBtutton;
    [SerializeField] private Button helpButton;

    // Drop down menu item view
    [Header("MenuItemView")]
    [SerializeField] private GameObject menuItemsView;

    [SerializeField] private Transform menuContent;
    [SerializeField] private GameObject menuItemPrefab;
    [SerializeField] private RectTransform menuItemBlocker;
    private Canvas canvas;

    private RectTransform menuItemViewRT;
    private RectTransform spaceButtonRT;
    private RectTransform editButtonRT;
    private RectTransform viewButtonRT;
    private RectTransform pointButtonRT;
    private RectTransform helpButtonRT;

    /// <summary>
    /// Starts as Space, the enum's default value, until a button is clicked.
    /// </summary>
    private ButtonType selectedButtonType;

    // Public events
    public Action<ProjectMenus> OnClickFileMenu;
    public Action<EditMenus> OnClickEditMenu;
    public Action<ViewMenus> OnClickViewMenu;
    public Action<PointMenus> OnClickPointMenu;
    public Action<HelpMenus> OnClickHelpMenu;

    /// <summary>
    /// Both are called without null checks, so they must be assigned before the View or Point menu
    /// opens.
    /// </summary>
    public Func<ViewMenus, bool> IsViewOpen;
    public Func<PointMenus, bool> isActivePoint;

    /// <summary>
    /// Read when the Space menu is built; SetActivePublishedMenu changes only later builds.
    /// </summary>
    private bool isActivePublishButton = true;

    /// <summary>
    /// The blocker's top edge is inset this many units (32) from its top anchor on the canvas,
    /// leaving the bar itself clickable.
    /// </summary>
    private float programBarViewHeight = 32f;

    [SerializeField] private GameObject dim;

    private void Awake()
    {
        // The dropdown position is later set on menuContent, not on menuItemsView.
        menuItemViewRT = menuContent.GetComponent<RectTransform>();
        // Hiding skips ResizeBlocker, which needs canvas; showing here would fail because canvas
        // is assigned at the end of Awake.
        SetActiveMenuView(false);

        spaceButtonRT = spaceButton.GetComponent<RectTransform>();
        editButtonRT = editButton.GetComponent<RectTransform>();
        viewButtonRT = viewButton.GetComponent<RectTransform>();
        pointButtonRT = poinBtutton.GetComponent<RectTransform>();
        helpButtonRT = helpButton.GetComponent<RectTransform>();

        spaceButton.onClick.AddListener(() => { OnClickButton(ButtonType.Space); });
        editButton.onClick.AddListener(() => { OnClickButton(ButtonType.Edit); });
        viewButton.onClick.AddListener(() => { OnClickButton(ButtonType.View); });
        poinBtutton.onClick.AddListener(() => { OnClickButton(ButtonType.Point); });
        helpButton.onClick.AddListener(() => { OnClickButton(ButtonType.Help); });

        // Clicks outside the items land on the blocker and close the dropdown.
        menuItemBlocker.GetComponent<Button>().onClick.AddListener(() => { SetActiveMenuView(false); });

        canvas = GetComponentInParent<Canvas>();
    }

    private void OnDestroy()
    {
        spaceButton.onClick.RemoveAllListeners();
        editButton.onClick.RemoveAllListeners();
        viewButton.onClick.RemoveAllListeners();
        poinBtutton.onClick.RemoveAllListeners();
        helpButton.onClick.RemoveAllListeners();
    }

    private void OnClickButton(ButtonType type)
    {
        // Toggles visibility and clears old items first; new items are built even when this click
        // closed the dropdown.
        DestroyMenuItems(type);

        RectTransform selectedRT = null;
        switch (type)
        {
            case ButtonType.Space:
                selectedRT = spaceButtonRT;
                CreateProjectMenu(isActivePublishButton);
                break;
            case ButtonType.Edit:
                selectedRT = editButtonRT;
                CreateEditMenu();
                break;
            case ButtonType.View:
                selectedRT = viewButtonRT;
                CreateViewMenu();
                break;
            case ButtonType.Point:
                selectedRT = pointButtonRT;
                CreatePointMenu();
                break;
            case ButtonType.Help:
                selectedRT = helpButtonRT;
                CreateHelpMenu();
                break;
        }

        if (selectedRT != null)
        {
            // Only x follows the button: an Edit button at x 80 moves the dropdown to x 80 with
            // its y unchanged.
            menuItemViewRT.anchoredPosition = new Vector2(selectedRT.anchoredPosition.x, menuItemViewRT.anchoredPosition.y);
        }
    }

    private void DestroyMenuItems(ButtonType type)
    {
        // The same button while open closes; a different button, or any button while closed,
        // opens.
        if (type == selectedButtonType && menuItemsView.activeSelf)
        {
            SetActiveMenuView(false);
        }
        else
        {
            SetActiveMenuView(true);
        }

        selectedButtonType = type;

        var deletePendingMenuItems = menuContent.GetComponentsInChildren<MenuItemView>();
        foreach (var deletePendingMenuItem in deletePendingMenuItems)
        {
            // Destroy takes effect at the end of the frame, so old and new items coexist until
            // then.
            Destroy(deletePendingMenuItem.gameObject);
        }
    }

    /// <summary>
    /// Instantiates the prefab under parentTR and hands it the click callback.
    /// </summary>
    private MenuItemView InstantiateMenuItemView(Transform parentTR, Action<int> OnClickView)
    {
        var item = Instantiate(menuItemPrefab, parentTR).GetComponent<MenuItemView>();
        item.OnClickView = OnClickView;
        return item;
    }

    private void CreateProjectMenu(bool isActivePublishedButton)
    {
        // viewIndex is each item's position in the list and is the number handed back on click.
        int viewIndex = 0;
        var projectMenus = Enum.GetValues(typeof(ProjectMenus));
        foreach (ProjectMenus projectMenu in projectMenus)
        {
            // Publish is left out when the published-button flag is off.
            if (!isActivePublishedButton && projectMenu == ProjectMenus.Publish) continue;
            var attribute = projectMenu.GetAttribute<ProgramMenuAttribute>();
            var item = Instantiate(menuItemPrefab, menuContent).GetComponent<MenuItemView>();
            // Each callback closes the dropdown first, then converts the clicked position back to
            // the enum.
            item.Configuartion(viewIndex, attribute, (selectedViewIndex) =>
            {
                SetActiveMenuView(false);

                var viewModel = CastToEnum<ProjectMenus>(selectedViewIndex);
                OnClickFileMenu?.Invoke(viewModel);
            });
            ++viewIndex;
        }
    }

    private void CreateEditMenu()
    {
        int viewIndex = 0;
        var editMenus = Enum.GetValues(typeof(EditMenus));
        foreach (EditMenus editMenu in editMenus)
        {
            var attribute = editMenu.GetAttribute<ProgramMenuAttribute>();
            var item = Instantiate(menuItemPrefab, menuContent).GetComponent<MenuItemView>();
            item.Configuartion(viewIndex, attribute, (selectedViewIndex) =>
            {
                SetActiveMenuView(false);
                var viewModel = CastToEnum<EditMenus>(selectedViewIndex);
                OnClickEditMenu?.Invoke(viewModel);
            });

            switch (editMenu)
            {
                case EditMenus.Undo: {
                        // Undo and Redo read the scope's current Value once, so their state is
                        // fixed until the menu is rebuilt.
                        item.SetButtonInteractable(RedoUndoScope.AvailableUndo.Value);
                        break;
                    }
                case EditMenus.Redo: {
                        item.SetButtonInteractable(RedoUndoScope.AvailableRedo.Value);
                        break;
                    }
                case EditMenus.Delete: {
                        // Delete is enabled only when the state broker reports a valid target.
                        item.SetButtonInteractable(UniversalStateBroker.Instance(gameObject).IsTargetValid());
                        break;
                    }
            }
            ++viewIndex;
        }
    }

    private void CreateViewMenu()
    {
        int viewIndex = 0;
        var viewMenus = Enum.GetValues(typeof(ViewMenus));
        foreach (ViewMenus viewMenu in viewMenus)
        {
            var attribute = viewMenu.GetAttribute<ProgramMenuAttribute>();
            var item = Instantiate(menuItemPrefab, menuContent).GetComponent<MenuItemView>();
            item.Configuartion(viewIndex, attribute, (selectedViewIndex) =>
            {
                SetActiveMenuView(false);
                var viewModel = CastToEnum<ViewMenus>(selectedViewIndex);

                OnClickViewMenu?.Invoke(viewModel);
            });
            // The indicator shows whether the owner reports this view as open.
            item.SetIndicatorVisibility(IsViewOpen(viewMenu));
            ++viewIndex;
        }
    }

    private void CreatePointMenu()
    {
        int viewIndex = 0;
        var editMenus = Enum.GetValues(typeof(PointMenus));
        foreach (PointMenus editMenu in editMenus)
        {
            var attribute = editMenu.GetAttribute<ProgramMenuAttribute>();
            var item = Instantiate(menuItemPrefab, menuContent).GetComponent<MenuItemView>();
            item.Configuartion(viewIndex, attribute, (selectedViewIndex) =>
            {
                SetActiveMenuView(false);
                var viewModel = CastToEnum<PointMenus>(selectedViewIndex);

                OnClickPointMenu?.Invoke(viewModel);
            });
            item.SetIndicatorVisibility(isActivePoint(editMenu));

            ++viewIndex;
        }
    }

    private void CreateHelpMenu()
    {
        int viewIndex = 0;
        var editMenus = Enum.GetValues(typeof(HelpMenus));
        foreach (HelpMenus editMenu in editMenus)
        {
            var attribute = editMenu.GetAttribute<ProgramMenuAttribute>();
            var item = Instantiate(menuItemPrefab, menuContent).GetComponent<MenuItemView>();
            item.Configuartion(viewIndex, attribute, (selectedViewIndex) =>
            {
                SetActiveMenuView(false);
                var viewModel = CastToEnum<HelpMenus>(selectedViewIndex);
                OnClickHelpMenu?.Invoke(viewModel);
            });
            ++viewIndex;
        }
    }

    private T CastToEnum<T>(int value) where T : Enum
    {
        // Enum.ToObject does not check range: position 2 yields the member numbered 2, and a
        // number with no member still yields a value of T.
        return (T)Enum.ToObject(typeof(T), value);
    }

    public void SetActivePublishedMenu(bool isActive)
    {
        // Takes effect the next time the Space menu is built.
        isActivePublishButton = isActive;
    }

    private void SetActiveMenuView(bool value)
    {
        if (value)
        {
            // The blocker is resized each time the dropdown opens, so it matches the canvas at
            // that moment.
            ResizeBlocker();
        }
        menuItemsView.SetActive(value);
    }

    private void ResizeBlocker()
    {
        // Moved under the canvas so its offsets are measured against the canvas rect, then moved
        // back (keeping its world placement) so it shows and hides with menuItemsView.
        menuItemBlocker.transform.SetParent(canvas.transform);
        menuItemBlocker.offsetMin = Vector2.zero;
        menuItemBlocker.offsetMax = new Vector2(0, -programBarViewHeight);
        menuItemBlocker.transform.SetParent(menuItemsView.transform);
        // As first sibling it renders behind the items and only takes clicks that miss them.
        menuItemBlocker.SetAsFirstSibling();
    }

    public void SetViewInteractability(bool isDisable)
    {
        dim.SetActive(isDisable);
    }
}
