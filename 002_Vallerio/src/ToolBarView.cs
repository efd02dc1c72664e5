/*
 * Drives the editor toolbar: gizmo tool buttons, publish, play and stop, and two toggles for
 * start-point placement and the auto-play view. Each tool button's list index is used as its
 * GizmoType value. Clicks go through gizmo.OnSetGizmoType, whose handler re-highlights the
 * matching button, so shortcut keys and clicks share one path. Opening one toggle closes the
 * other, and both states are reported through OnClickSetStartPointButton and
 * OnClickShowMakeAutoPlayView. Play and stop read and set the play flag on UniversalStateBroker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EnhancedUI.EnhancedScroller;
using Vallerio.SpaceMaker;
using Vallerio.SpaceMaker.Authoring;
using Newtonsoft.Json;
using ResourceManagerSystem.Service;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;

public class ToolBarView : InjectorBehaviour
{
    /// <summary>
    /// The int holds the button's position in toolButtons, which stands for the GizmoType of the
    /// same value.
    /// </summary>
    private List<(Button button, int gizmo)> enumeratedToolButtons = new List<(Button button, int gizmo)>();
    public Subject<GizmoType> OnClickToolButton = new Subject<GizmoType>();

    public Gizmo gizmo
    {
        // The Gizmo is looked up again on every access.
        get { return VallerioUtils.InSceneUniqueBehaviour.Instance<Gizmo>(gameObject); }
    }

    [SerializeField] private List<Button> toolButtons;
    [SerializeField] private Button publishButton;

    [SerializeField] private Button importButton;

    [SerializeField] private Button settingsButton;

    [SerializeField] private Button startPointButton;

    [SerializeField] private Button showAutoPlayViewButton;

    [SerializeField] private SimulationPlayButton playButton;

    [SerializeField] private SimulationStopButton stopButton;

    public Action<Button> OnClickImportButton;
    public Action<Button> OnClickSettingsButton;
    public Action OnClickPublishButton;
    public Action<bool> OnClickShowMakeAutoPlayView;
    public Action<bool> OnClickSetStartPointButton;
    public Action OnClickStopButton;
    public Action OnClickStartPointButton;

    [SerializeField] private GameObject dim;
    private ToggleButton startPointToggleButton;
    private ToggleButton showAutoPlayViewToggleButton;

    private UniversalStateBroker universalStateBroker
    {
        get { return UniversalStateBroker.Instance(gameObject); }
    }

    public IInputBroker IInputBroker
    {
        get { return InputBroker.Instance(gameObject); }
    }

    private void Awake()
    {
        // Select yields (value, index), which maps into (button, gizmo), so toolButtons[i]
        // represents GizmoType i.
        enumeratedToolButtons = toolButtons
            .Select((value, index) => (value, index))
            .ToList();
        startPointToggleButton = startPointButton.GetComponent<ToggleButton>();
        showAutoPlayViewToggleButton = showAutoPlayViewButton.GetComponent<ToggleButton>();
    }

    public void SetActivePublishedButton(bool isActive)
    {
        this.publishButton.gameObject.SetActive(isActive);
    }

    private void OnDestroy()
    {
        publishButton.onClick.RemoveAllListeners();
        playButton.OnClickPlayAction = null;
        stopButton.OnClickStopAction = null;
        startPointButton.onClick.RemoveAllListeners();
        showAutoPlayViewButton.onClick.RemoveAllListeners();
    }

    private void Start()
    {
        gizmo.OnSetGizmoType += type =>
        {
            // 디셀렉션 처리 - shortcut key 로 기즈모 타입 변경 시 대응
            toolButtons
                .ForEach(e =>
                {
                    ToolBarButtonView component =
                        e.GetComponentInParent<ToolBarButtonView>();
                    // Every button is cleared first, so at most one stays highlighted after the
                    // handler runs.
                    component.Deselected();
                });
            try
            {
                ToolBarButtonView component =
                    toolButtons[(int)type].GetComponentInParent<ToolBarButtonView>();
                // 셀렉트 처리 - shortcut key 로 기즈모 타입 변경 시 대응
                component.Selected();
            }
            catch
            {
                // A type without a matching button, meaning an integer value at or beyond
                // toolButtons.Count, lands here and leaves all buttons deselected.
                Debug.Log(">>> Index out of range- Turning off all gizmo type buttons");
            }
        };

        enumeratedToolButtons.ForEach(ele =>
        {
            // Highlights the button for the gizmo type that is already active when the toolbar
            // starts.
            if (ele.gizmo == (int)gizmo.CurrentType.Value)
            {
                ToolBarButtonView component =
                    ele.button.GetComponentInParent<ToolBarButtonView>();
                component.Selected();
            }
            ele.button.onClick.AddListener(() =>
            {
                gizmo.OnSetGizmoType.Invoke((GizmoType)ele.gizmo);
            });
        });

        publishButton.onClick.AddListener(() =>
        {
            // After notifying, publish closes both toggles and reports each new state so listeners
            // can hide the related views.
            OnClickPublishButton.Invoke();
            startPointToggleButton.IsOn.OnNext(false);
            OnClickSetStartPointButton?.Invoke(startPointToggleButton.IsOn.Value);
            showAutoPlayViewToggleButton.IsOn.OnNext(false);
            OnClickShowMakeAutoPlayView?.Invoke(showAutoPlayViewToggleButton.IsOn.Value);
        });

        playButton.OnClickPlayAction = OnClickPlay;
        stopButton.OnClickStopAction = OnClickStop;
        startPointButton.onClick.AddListener(() =>
        {
            // Opening start-point mode closes the auto-play view toggle. Both states are then
            // reported, start point first.
            showAutoPlayViewToggleButton.IsOn.OnNext(false);
            OnClickSetStartPointButton?.Invoke(startPointToggleButton.IsOn.Value);
            OnClickShowMakeAutoPlayView?.Invoke(showAutoPlayViewToggleButton.IsOn.Value);
        });

        showAutoPlayViewButton.onClick.AddListener(() =>
        {
            // This mirrors the start-point handler: the start-point toggle is closed and both
            // states are reported, auto-play first.
            startPointToggleButton.IsOn.OnNext(false);
            OnClickShowMakeAutoPlayView?.Invoke(showAutoPlayViewToggleButton.IsOn.Value);
            OnClickSetStartPointButton?.Invoke(startPointToggleButton.IsOn.Value);
        });
    }

    public void ResetGizmoType()
    {
        gizmo.OnSetGizmoType.Invoke(GizmoType.Select);
    }

    public void DidClickShowAutoPlayViewToggleButton()
    {
        var pointerEventData = new PointerEventData(EventSystem.current);
        // The synthetic click runs the same onClick listeners as a real one. Unity's Button
        // ignores it when the button is inactive or not interactable.
        showAutoPlayViewButton.OnPointerClick(pointerEventData);
    }

    public void DidClickStartPointButton()
    {
        var pointerEventData = new PointerEventData(EventSystem.current);
        startPointButton.OnPointerClick(pointerEventData);
    }

    public void ResetStartPointButton()
    {
        // Turns start-point mode off and reports the new state without touching the auto-play
        // toggle.
        startPointToggleButton.IsOn.OnNext(false);
        OnClickSetStartPointButton?.Invoke(startPointToggleButton.IsOn.Value);
    }

    public void SetViewInteractability(bool isDisable)
    {
        // Passing true shows the dim overlay over the toolbar.
        dim.SetActive(isDisable);
    }

    private void OnClickStop()
    {
        // Stop only acts while an animation is playing, and it also clears the play button's
        // highlight.
        if (universalStateBroker.IsPlayAnimation.Value)
        {
            universalStateBroker.SetPlayFlag(false);
            playButton.Deselected();
        }
    }

    private void OnClickPlay()
    {
        if (!universalStateBroker.IsPlayAnimation.Value)
        {
            // Before play starts, both toggles are closed and reported, then the play flag is
            // raised.
            startPointToggleButton.IsOn.OnNext(false);
            OnClickSetStartPointButton?.Invoke(startPointToggleButton.IsOn.Value);
            showAutoPlayViewToggleButton.IsOn.OnNext(false);
            OnClickShowMakeAutoPlayView?.Invoke(showAutoPlayViewToggleButton.IsOn.Value);
            universalStateBroker.SetPlayFlag(true);
        }
    }
}
