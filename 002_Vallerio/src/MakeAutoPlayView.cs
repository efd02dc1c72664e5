using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Vallerio.SpaceMaker;
using Vallerio.SpaceMaker.Authoring;
using VallerioXR.Place;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;
using VallerioXR.Extension;
using UniRx;
using Debug = UnityEngine.Debug;
using TMPro;
using UniToolBox.Runtime;
using UnityEngine.Serialization;
using VContainer;
using EventSystem = UnityEngine.EventSystems.EventSystem;

using ContentStudio;
using RectTransform = UnityEngine.RectTransform;

// ReSharper disable PossibleUnintendedReferenceComparison

public class MakeAutoPlayView : InjectorBehaviour, IEnhancedScrollerDelegate
{
    [DI(DIScope.XRStudioScene, DIComponent.XRStudioScene)]
    MakeAutoPlayViewModel viewModel { get; }
    
    [DI(DIScope.XRStudioScene)]
    SceneViewModel SceneViewModel { get; }

    /// <summary>
    /// Both helpers are expression-bodied, so each access calls Instance(gameObject) again instead
    /// of holding a cached reference.
    /// </summary>
    UniversalStateBroker universalStateBroker => UniversalStateBroker.Instance(gameObject);
    CameraCaptureComponent cameraCapture => CameraCaptureComponent.Instance(gameObject);
    
    /// <summary>
    /// The x position the preview button takes in published mode; edit mode uses
    /// previewButtonDefaultPosx instead, and preview mode leaves the button where it was and hides
    /// it.
    /// </summary>
    const float previewButtonPublishedPosx = -72;
    const float previewButtonDefaultPosx = -189;

    /// <summary>
    /// scrollViewBottom is the lower edge of the band in which a hover can hit a cell, and
    /// scrollViewTop is the top inset of the scroll background, removed in preview mode.
    /// </summary>
    const float scrollViewBottom = 34f;
    const float scrollViewTop = 48f;

    /// <summary>
    /// Edit and published mode use the taller bottom panel; preview mode shrinks it and raises the
    /// state-button strip to the larger anchor.
    /// </summary>
    const float bottomBgViewHeight = 213f;
    const float bottomBgViewOnPreviewHeight = 157f;

    const float stateButtonBottomAnchor = 36f;
    const float stateButtonBottomOnPreviewAnchor = 60f;
    
    [SerializeField] private Canvas canvas;
    /// <summary>
    /// Width of the CanvasScaler reference resolution, read in Awake; ConvertScreenMousePosition
    /// needs it to turn screen pixels into canvas units.
    /// </summary>
    private float referenceWidth;

    [SerializeField] private VallerioXR.Extension.SmoothCameraManager smoothCameraManager;
    [SerializeField] private StudioCameraCanvas studioCameraCanvas;
    [SerializeField] private XRStudioSceneEnvSO studioSceneEnvSO;

    [SerializeField] private StudioTokenManager tokenManager;
    [SerializeField] private StudioResourceManager studioResourceManager;

    // MetaData Container

    [SerializeField] private RectTransform scrollBgViewRect;
    [SerializeField] private EnhancedScroller scroller;
    [SerializeField] private EnhancedScrollerCellView cellViewPrefab;
    [SerializeField] private DraggableComponent draggableComponent;
    [SerializeField] private Button addFrameButton;

    private RectTransform scrollContainerRect;
    [SerializeField] private GameObject previewStateView;
    
    [SerializeField] private Button previewAutoPlayButton;
    [SerializeField] private Image previewAutoPlayButtonImage;
    [SerializeField] private TextMeshProUGUI previewAutoPlayButtonTitle;
    
    [SerializeField] private Button previewStopButton;

    [SerializeField] private Button deleteAllButton;

    [SerializeField] private RectTransform bottomBgViewRect;
    [SerializeField] private RectTransform stateButtomBgViewRect;

    [SerializeField] private GameObject blockEventsView;

    [Header("From Descrption Input View")]
    [SerializeField] private GameObject descriptionInputView;
    [SerializeField] private TMP_InputField nameInputField;
    [SerializeField] private TMP_InputField descriptionInputField;
    [SerializeField] private Button descriptionInputCancelButton;
    [SerializeField] private Button descriptionInputSaveButton;
    [SerializeField] private Button deleteFrameButton;

    [Header("From StudioSmoothXRCamera")]
    [SerializeField]
    private SequenceAnimation autoPlayAnimaionPlayer;

    [Header("Bottom Header")]
    [SerializeField] private Button closeViewButton;
    [SerializeField] private Button slidShowButton;
    [SerializeField] private Image slidShowImage;
    [SerializeField] private Button walkThroughButton;
    [SerializeField] private Image walkThroughImage;
    [SerializeField] private Sprite selectedModeSprite;
    [SerializeField] private Sprite deselectedModeSprite;

    [Header("DeleteAllPopupView")]
    [SerializeField] private GameObject deleteAllPopupView;
    [SerializeField] private Button deleteAllDoneButton;
    [SerializeField] private Button deleteAllCancelButton;

    // Variables
    const int leftPadding = 16;
    /// <summary>
    /// Applied in Start as the container layout's spacing and left and right padding; rightPadding
    /// also trims the hover hit area at the container's right end.
    /// </summary>
    const int rightPadding = 32;
    /// <summary>
    /// Every cell has this fixed width, since GetCellViewSize returns it for any data index.
    /// </summary>
    private float cellSize = 150f;

    /// <summary>
    /// The cell index the auto-scroll loops step through; each edge scroll sets it from the
    /// scroller's first or last visible cell before it starts.
    /// </summary>
    private int scrollMoveIndex = 0;
    /// <summary>
    /// Data index of the frame being dragged, -1 before any drag; frame swaps, the auto-scroll
    /// loops and the end-of-drag snap all read and update it.
    /// </summary>
    private int moveingTargetIndex = -1;
    /// <summary>
    /// Index of the cell under the pointer, or null when none; GetCellView passes whether a cell
    /// matches it, so every change needs a reload to redraw the highlight.
    /// </summary>
    private int? hoverCellIndex = null;

    /// <summary>
    /// Fractions of the screen width: dragging right of 0.9 scrolls forward, left of 0.2 scrolls
    /// back, and anything between reorders frames.
    /// </summary>
    private float forwardMoveStandardPosition = 0.9f;
    private float backMoveStandardPosition = 0.2f;

    /// <summary>
    /// True while ToGoFrwardScroll or ToGoBackScroll runs; OnDragScroll checks them so only one
    /// loop of each kind runs, and OnEndDraggable waits for both to clear.
    /// </summary>
    private bool isToGoFowardScroll = false;
    private bool isToGoBackSCroll = false;
    /// <summary>
    /// Set by the forward loop and cleared by the back loop and by a swap; the end-of-drag snap
    /// only runs when it is false.
    /// </summary>
    private bool isMoveForwardScroll = false;

    /// <summary>
    /// A source stays cancelled once Cancel is called, so each loop makes a new one as it exits;
    /// until then OnDragScroll starts no new scroll and does no swap.
    /// </summary>
    private CancellationTokenSource forwardCancelToken = new CancellationTokenSource();
    private CancellationTokenSource backCancelToken = new CancellationTokenSource();

    /// <summary>
    /// Data index of the cell last clicked, -1 for none; SequenceStop reads it to tell a jump to an
    /// interior cell from the end of playback.
    /// </summary>
    private int selectedDataIndex = -1;

    /// <summary>
    /// OnPreview receives true when the view enters preview mode and false when it enters edit or
    /// published mode.
    /// </summary>
    public Action OnClickCloseButton;
    public Action<bool> OnPreview;
    
    /// <summary>
    /// Hides the preview-only controls and the description editor before the first frame, and hands
    /// both managers to the view model.
    /// </summary>
    void Awake()
    {
        previewStopButton.gameObject.SetActive(false);
        previewStateView.SetActive(false);
        viewModel.Awake(tokenManager, studioResourceManager);
        referenceWidth = canvas.GetComponent<CanvasScaler>().referenceResolution.x;
        descriptionInputView.SetActive(false);
    }

    /// <summary>
    /// The scroller delegate is set before Binding because the subscriptions made there call
    /// ReloadData, which asks this class for cell counts and views.
    /// </summary>
    void Start()
    {
        scroller.Delegate = this;
        Binding();
        scrollContainerRect = scroller.Container.GetComponent<RectTransform>();
        var layout = scroller.Container.GetComponent<HorizontalLayoutGroup>();
        layout.spacing = leftPadding;
        layout.padding.left = leftPadding;
        layout.padding.right = rightPadding;
        // Runs after Binding so the sprite-swapping listener on the slideshow button is already
        // attached when the synthetic click arrives.
        UpdateTransitionModeUI(AutoPlayFrameTransitionMode.SlideShow);
        
        SetPreviewListener();
    }

    /// <summary>
    /// Rx subscriptions end with the GameObject through AddTo; the button, editor and sequence
    /// listeners are removed here by hand.
    /// </summary>
    void OnDestroy()
    {
        deleteAllButton.onClick.RemoveAllListeners();
        previewAutoPlayButton.onClick.RemoveAllListeners();
        addFrameButton.onClick.RemoveAllListeners();
        closeViewButton.onClick.RemoveAllListeners();
        slidShowButton.onClick.RemoveAllListeners();
        walkThroughButton.onClick.RemoveAllListeners();
        previewStopButton.onClick.RemoveAllListeners();
        
        RemoveEidtorFrameAllListeners();
        RemoveAllPreviewListener();
    }

    /// <summary>
    /// Sends a made-up pointer click to the matching mode button, so its onClick listener swaps the
    /// selected and deselected sprites as a real tap would.
    /// </summary>
    private void UpdateTransitionModeUI(AutoPlayFrameTransitionMode transitionMode)
    {
        PointerEventData tempData = new PointerEventData(EventSystem.current);

        switch (transitionMode)
        {
            case AutoPlayFrameTransitionMode.SlideShow:
                slidShowButton.OnPointerClick(tempData);
                break;
            case AutoPlayFrameTransitionMode.WalkThrough:
                walkThroughButton.OnPointerClick(tempData);
                break;
        }
    }

    /// <summary>
    /// Returns the list held by the view model's reactive property itself, not a copy.
    /// </summary>
    public List<AutoPlayFrame> GetAutoPlayFrames => viewModel.OnChangePlayFrames.Value;

    /// <summary>
    /// Resets the view to edit mode for a new set of frames; the fetch runs without being awaited,
    /// so the list and cells fill in later through the OnChangePlayFrames subscription.
    /// </summary>
    public void Configuration(List<AutoPlayFrame> autoPlayFrames, bool isProjectPublishedMode)
    {
        viewModel.Awake(tokenManager, studioResourceManager);
        
        viewModel.SetPublishedMode(isProjectPublishedMode);
        viewModel.ChangeViewMode(AutoPlayViewMode.Edit);
        viewModel.FetchAutoPlayFrams(autoPlayFrames).Forget();

        // An empty list leaves the mode buttons showing whatever they showed before.
        if (autoPlayFrames.Count > 0)
        {
            UpdateTransitionModeUI(AutoPlayFrameTransitionMode.SlideShow); 
        }
    }

    /// <summary>
    /// Reuses a pooled cell from the prefab; cells are editable only outside preview mode and
    /// highlighted only when their index equals hoverCellIndex.
    /// </summary>
    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        AutoPlayFrameCell cellView =
            scroller.GetCellView(cellViewPrefab) as AutoPlayFrameCell;
        cellView.dataIndex = dataIndex;
        cellView.Configuration(viewModel.OnChangePlayFrames.Value[dataIndex], hoverCellIndex == dataIndex, !viewModel.isPreviewMode);
        return cellView;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        return cellSize;
    }

    /// <summary>
    /// The cell count comes from the view model's frameCount, so it must match the length of
    /// OnChangePlayFrames.Value that GetCellView indexes into.
    /// </summary>
    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return viewModel.frameCount;
    }

    private void Binding()
    {
        // Each view-mode change lays out the bottom panel and toggles controls; preview hides all
        // editing controls and shows blockEventsView, which also stops drag starts.
        viewModel.currentViewMode
                .Subscribe(viewMode =>
                {
                    var previewButtonRect = previewAutoPlayButton.GetComponent<RectTransform>();
                    var bottomViewSizeDelta = bottomBgViewRect.sizeDelta;
                    
                    switch (viewMode)
                    {
                        case AutoPlayViewMode.Edit:
                            previewButtonRect.anchoredPosition = new Vector2(previewButtonDefaultPosx, previewButtonRect.anchoredPosition.y);
                            scrollBgViewRect.offsetMax = new Vector2(scrollBgViewRect.offsetMax.x, -scrollViewTop);
                            bottomViewSizeDelta.y = bottomBgViewHeight;
                            bottomBgViewRect.sizeDelta = bottomViewSizeDelta;
                            stateButtomBgViewRect.anchoredPosition = new Vector2(stateButtomBgViewRect.anchoredPosition.x, stateButtonBottomAnchor);

                            previewAutoPlayButton.gameObject.SetActive(true);
                            deleteAllButton.gameObject.SetActive(true);
                            addFrameButton.gameObject.SetActive(true);
                            closeViewButton.gameObject.SetActive(true);
                            previewStateView.SetActive(false);
                            blockEventsView.gameObject.SetActive(false );
                            previewStopButton.gameObject.SetActive(false);
                            OnPreview?.Invoke(false);
                            break;
                        case AutoPlayViewMode.Preview:
                            scrollBgViewRect.offsetMax = new Vector2(scrollBgViewRect.offsetMax.x, 0f);
                            bottomViewSizeDelta.y = bottomBgViewOnPreviewHeight;
                            bottomBgViewRect.sizeDelta = bottomViewSizeDelta;
                            stateButtomBgViewRect.anchoredPosition = new Vector2(stateButtomBgViewRect.anchoredPosition.x, stateButtonBottomOnPreviewAnchor);
                            
                            previewAutoPlayButton.gameObject.SetActive(false);
                            deleteAllButton.gameObject.SetActive(false);
                            addFrameButton.gameObject.SetActive(false);
                            closeViewButton.gameObject.SetActive(false);
                            previewStateView.SetActive(true);
                            blockEventsView.gameObject.SetActive(true);
                            previewStopButton.gameObject.SetActive(true);
                            OnPreview?.Invoke(true);
                            break;
                        case AutoPlayViewMode.Published:
                            previewButtonRect.anchoredPosition = new Vector2(previewButtonPublishedPosx, previewButtonRect.anchoredPosition.y);
                            scrollBgViewRect.offsetMax = new Vector2(scrollBgViewRect.offsetMax.x, -scrollViewTop);
                            bottomViewSizeDelta.y = bottomBgViewHeight;
                            bottomBgViewRect.sizeDelta = bottomViewSizeDelta;
                            stateButtomBgViewRect.anchoredPosition = new Vector2(stateButtomBgViewRect.anchoredPosition.x, stateButtonBottomAnchor);
                            
                            previewAutoPlayButton.gameObject.SetActive(true);
                            deleteAllButton.gameObject.SetActive(false);
                            addFrameButton.gameObject.SetActive(false);
                            closeViewButton.gameObject.SetActive(true);
                            previewStateView.SetActive(false);
                            blockEventsView.gameObject.SetActive(false);
                            previewStopButton.gameObject.SetActive(false);
                            OnPreview?.Invoke(false);
                            break;
                    }
                    // Reloading at the current normalized position rebuilds the cells with the new
                    // editable flag without jumping the list.
                    scroller.ReloadData(scroller.NormalizedScrollPosition);
                    
                })
                .AddTo(gameObject);
        
        deleteAllButton.onClick.AddListener(() =>
        {
            // The done and cancel listeners are added each time the popup opens and both removed
            // when either is pressed, so they never stack across openings.
            deleteAllPopupView.SetActive(true);

            //Delt all contents
            deleteAllDoneButton.onClick.AddListener(() =>
            {
                viewModel.ClearPalyFrame();
                deleteAllPopupView.SetActive(false);

                deleteAllDoneButton.onClick.RemoveAllListeners();
                deleteAllCancelButton.onClick.RemoveAllListeners();
            });
            
            deleteAllCancelButton.onClick.AddListener(() =>
            {
                deleteAllPopupView.SetActive(false);

                deleteAllDoneButton.onClick.RemoveAllListeners();
                deleteAllCancelButton.onClick.RemoveAllListeners();
            });
        });
        
        // Clears any clicked cell, sets the broker's preview flag and configures the player with
        // the scene keys and the path built from the frames; its callback calls StepProcess with
        // no frame property.
        previewAutoPlayButton.onClick.AddListener(() =>
        {
            // A cell picked in edit mode is no interior jump of this preview.
            selectedDataIndex = -1;
            universalStateBroker.SetPreviewFlag(true);
            autoPlayAnimaionPlayer.Config(SceneViewModel.CurrentMapKey(), SceneViewModel.CurrentUniqueNameKey(), viewModel.ConvertFrameToPath(),() =>
            {
                Debug.Log("<color=#00FF22>== AutoPlay Animation StepProcess ==</color>");
                autoPlayAnimaionPlayer.StepProcess(null);
            });
        });
        
        // The capture result comes back through OnCaptureScrrenTexture, which Binding routes into
        // CreateAutoPlayFrame.
        addFrameButton.onClick.AddListener(() =>
        {
            cameraCapture.CaptureScreen();

        });
        
        closeViewButton.onClick.AddListener(() =>
        {
            OnClickCloseButton?.Invoke();
        });

        slidShowButton.onClick.AddListener(() =>
        {
            slidShowImage.sprite = selectedModeSprite;
            walkThroughImage.sprite = deselectedModeSprite;
        });

        walkThroughButton.onClick.AddListener( () =>
        {
            slidShowImage.sprite = deselectedModeSprite;
            walkThroughImage.sprite = selectedModeSprite;
        });
        
        // The view goes back to edit mode after the stop request even when it throws, since the
        // exception is only logged.
        previewStopButton.onClick.AddListener(async () =>
        {
            Debug.LogWarning("previewStopButton");
            
            try
            {
                await autoPlayAnimaionPlayer.ReqStopSequence();
            }
            catch (Exception e)
            {
                Debug.LogWarning(e);
            }
            
            viewModel.ChangeViewMode(AutoPlayViewMode.Edit);
        });
        
        // ThrottleFrame(2) holds each change until two frames pass with no newer one, so a burst
        // of list edits, as in a swap or remove and insert, gives one reload on the main thread.
        viewModel.OnChangePlayFrames
                 .AsObservable()
                 .ThrottleFrame(2)
                 .ObserveOnMainThread()
                 .Subscribe(autoPlayFrames =>
                 {
                     // True when the list exists and holds at least one frame; preview and
                     // delete-all can only be pressed then.
                     bool isEmtpy = autoPlayFrames != null && autoPlayFrames.Count > 0;
                     previewAutoPlayButton.interactable = isEmtpy;
                     deleteAllButton.interactable = isEmtpy;
                     
                     scroller.ReloadData(scroller.NormalizedScrollPosition);
                 })
                 .AddTo(gameObject);

        // Assignment replaces any handler set before, so only this view receives captured PNG
        // bytes.
        cameraCapture.OnCaptureScrrenTexture = (bytes) =>
        {
            CreateAutoPlayFrame(bytes).Forget();
        };

        // Looks through every raycast hit under the click and acts on the first that is either a
        // button inside a cell or a cell itself, whichever comes first in the hit list.
        draggableComponent.OnClickDraggable = async (pointerEventData) =>
        {
            var results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(pointerEventData, results);

            Button selectedButton = null;
            foreach (var select in results)
            {
                // A button hit only records the index of the cell that contains it; the
                // description editor opens after the loop, and only outside preview mode.
                if (select.gameObject.TryGetComponent<Button>(out var button))
                {
                    selectedDataIndex = select.gameObject.GetComponentInParent<AutoPlayFrameCell>().dataIndex;
                    selectedButton = button;
                    break;
                }
                else if (select.gameObject.TryGetComponent<AutoPlayFrameCell>(out var autoPlayFrameCell))
                {
                    selectedDataIndex = autoPlayFrameCell.dataIndex;
                    // For a cell with 4 frames, fullFrameIndex is 3, so only indices 1 and 2 count
                    // as interior in the preview jump below.
                    var selectedFrame = viewModel.OnChangePlayFrames.Value[selectedDataIndex];
                    var fullFrameIndex = viewModel.OnChangePlayFrames.Value.Count - 1;

                    // In preview the running sequence is stopped before the camera warps, then for
                    // an interior cell playback goes on from the frame after it and the view stays
                    // in preview.
                    if (viewModel.isPreviewMode)
                    {
                        try
                        {
                            await autoPlayAnimaionPlayer.ReqStopSequence();

                            studioCameraCanvas.WarpToPose(selectedFrame.framePosition, selectedFrame.quaternions[0]);
                            // selectedDataIndex stays set while the sequence stops, so the
                            // SequenceStop listener ignores that stop and does not switch back to
                            // edit mode; it is reset after StepProcess.
                            if (viewModel.isPreviewMode && selectedDataIndex > 0
                                                        && selectedDataIndex < fullFrameIndex)
                            {
                                var frameProperty = new AutoPlayFrameProperty(viewModel.OnChangePlayFrames.Value[selectedDataIndex + 1]);
                                autoPlayAnimaionPlayer.StepProcess(frameProperty);
                                viewModel.ChangeViewMode(AutoPlayViewMode.Preview);
                                selectedDataIndex = -1;
                            }
                        }
                        catch (Exception e)
                        {
                            Debug.LogWarning(e);
                        }
                    }
                    else
                    {
                        // Outside preview a click only moves the camera to the frame's position
                        // and first rotation.
                        studioCameraCanvas.WarpToPose(selectedFrame.framePosition, selectedFrame.quaternions[0]);
                    }
                    break;
                }
                
            }

            // A click during preview never opens the editor, even for a button hit.
            if(viewModel.isPreviewMode)
                return;
            
            // The editor listeners are added each time it opens; save, cancel and delete all end
            // in RemoveEidtorFrameAllListeners, which clears them and hides the view.
            if (selectedButton != null)
            {
                descriptionInputView.SetActive(true);

                var selectedFrame = viewModel.GetAutoPlayFrameAt(selectedDataIndex);
                nameInputField.text = string.IsNullOrEmpty(selectedFrame?.frameName)
                                              ? ""
                                              : selectedFrame.frameName;

                descriptionInputField.text = string.IsNullOrEmpty(selectedFrame?.frameDescription)
                                                     ? ""
                                                     : selectedFrame.frameDescription;

                // onSelect hands over the field's current text, so these handlers write back the
                // same value.
                nameInputField.onSelect.AddListener(text => { nameInputField.text = text; });
                descriptionInputField.onSelect.AddListener(text => { descriptionInputField.text = text; });

                descriptionInputSaveButton.onClick.AddListener(() =>
                {
                    viewModel.UpdateFrameDescriptionAt(selectedDataIndex, nameInputField.text, descriptionInputField.text);
                    RemoveEidtorFrameAllListeners();
                });
                
                descriptionInputCancelButton.onClick.AddListener(() =>
                {
                    nameInputField.text = "";
                    descriptionInputField.text = "";
                    RemoveEidtorFrameAllListeners();
                });

                // The made-up click on cancel clears the fields, drops the listeners and hides the
                // editor before the frame at selectedDataIndex is removed.
                deleteFrameButton.onClick.AddListener(() =>
                {
                    var tempData = new PointerEventData(EventSystem.current);
                    descriptionInputCancelButton.OnPointerClick(tempData);
                
                    viewModel.RemoveFrameAt(selectedDataIndex);
                });
            }
        };

        // Moves by 1.5 times the wheel delta in normalized units: ScrollSize 1000, position 0.4
        // and wheel 0.1 give 1000 × 0.55 = 550, clamped to between 0 and ScrollSize.
        draggableComponent.OnMouseWheel = (wheelPosition) =>
        {
            var currentPosition = scroller.NormalizedScrollPosition;
            var calcPosition = scroller.ScrollSize * (currentPosition + (wheelPosition * 1.5f));

            if (calcPosition < 0) { calcPosition = 0; }
            if (calcPosition > scroller.ScrollSize) { calcPosition = scroller.ScrollSize; }

            scroller.SetScrollPositionImmediately(calcPosition);
        };

        // Starts a drag from the cell under the pointer, ignored while blockEventsView is up or
        // when the pointer lies past the container's width.
        draggableComponent.OnBegineDraggable = (beginePosition) =>
        {
            if(blockEventsView.activeSelf)
                return;
            
            hoverCellIndex = null;

            ConvertScreenMousePosition(beginePosition, out var newPosition);
            // A pointer right of the content width is over no cell, so no drag begins and
            // moveingTargetIndex keeps its old value.
            if (newPosition.x > scrollContainerRect.rect.width)
            {
                return;
            }

            var targetIndex = GetIndexOnMousePosition(newPosition);
            moveingTargetIndex = targetIndex;

            var targetCellView = scroller.GetCellViewAtDataIndex(targetIndex);
            if (targetCellView == null)
            {
                return;
            }

            // Hands the cell under the pointer to the draggable component; the end handler later
            // tweens it and destroys it.
            draggableComponent.SelectedGameObject(targetCellView.gameObject);
        };

        // Stops any edge scroll, waits until the loop has put the frame back, then slides the
        // dragged object onto its final cell and ends the drag.
        draggableComponent.OnEndDraggable = async (position) =>
        {
            // Read before the cancel, because the back loop clears isToGoBackSCroll as it exits.
            var isMoveBackScroll = isToGoBackSCroll;

            if (isToGoFowardScroll)
            {
                forwardCancelToken.Cancel();
            }

            if (isToGoBackSCroll)
            {
                backCancelToken.Cancel();
            }

            // The loops only see a cancel between 50 ms steps, and they reinsert the frame and
            // update moveingTargetIndex before clearing their flag.
            await UniTask.WaitUntil(() => !isToGoFowardScroll && !isToGoBackSCroll);

            EnhancedScrollerCellView targetCell = null;
            RectTransform targetCellRectTR = null;

            // The cell at the target index may not exist yet after a reload, or may be scrolled out
            // of view, so this polls each frame, falling back to the next index, until one shows.
            await UniTask.WaitUntil(() =>
            {
                targetCell = scroller.GetCellViewAtDataIndex(moveingTargetIndex);
                if (targetCell == null)
                {
                    targetCell = scroller.GetCellViewAtDataIndex(moveingTargetIndex + 1);
                }

                targetCellRectTR = targetCell != null ? targetCell.GetComponent<RectTransform>() : null;

                return targetCellRectTR != null;
            });

            // The tween moves the dragged object to the target cell over 0.2 seconds; only after
            // it ends is the object destroyed and the component reset.
            draggableComponent.GetSelectedGameObject.transform.DOMove(targetCellRectTR.position, 0.2f).OnComplete(() =>
            {
                // After a back scroll with no forward scroll after it, the list snaps so the
                // target cell sits at the start of the view.
                if (isMoveBackScroll && isMoveForwardScroll == false)
                {
                    var targetCellViewPosition = scroller.GetScrollPositionForCellViewIndex(moveingTargetIndex, EnhancedScroller.CellViewPositionEnum.Before);
                    scroller.SetScrollPositionImmediately(targetCellViewPosition);
                }

                Destroy(draggableComponent.GetSelectedGameObject);
                draggableComponent.Reinitialize();
            });
        };

        // Every drag move either starts an edge scroll, stops one, or swaps the dragged frame with
        // the one under the pointer.
        draggableComponent.OnDragScroll = (position) =>
        {
            ConvertScreenMousePosition(position, out var newPosition);
            var index = GetIndexOnMousePosition(newPosition);
            
            // If the pointer is still over the dragged cell, handling stops unless
            // moveingTargetIndex is both first and last, which only holds when there is one frame.
            var isScrollStartFirstCell = moveingTargetIndex == 0;
            var isScrollStartLastCell = moveingTargetIndex == viewModel.frameCount - 1;
            if (moveingTargetIndex == index)
            {
                if (isScrollStartFirstCell == false)
                {
                    return;
                }

                if (isScrollStartLastCell == false)
                {
                    return;
                }
            }

            // The edge test uses raw screen pixels: on a 1920-pixel screen x = 1800 gives 0.9375,
            // past 0.9, so a forward scroll starts unless the list is already at its end.
            var screenPosition = position.x;
            var normalizedPosition = screenPosition / Screen.width;

            if (scroller.NormalizedScrollPosition != 1 && normalizedPosition > forwardMoveStandardPosition)
            {
                if (isScrollStartLastCell)
                {
                    return;
                }

                if (isToGoFowardScroll)
                {
                    return;
                }

                if (forwardCancelToken.IsCancellationRequested)
                {
                    return;
                }

                //move to forward
                scrollMoveIndex = scroller.EndCellViewIndex;
                // The forward loop starts from the last visible cell.
                ToGoFrwardScroll(forwardCancelToken.Token).Forget();;
            }
            else if (scroller.NormalizedScrollPosition != 0 && normalizedPosition < backMoveStandardPosition)
            {
                if (isScrollStartFirstCell)
                {
                    return;
                }
                if (isToGoBackSCroll)
                {
                    return;
                }

                if (backCancelToken.IsCancellationRequested)
                {
                    return;
                }

                //move to back
                scrollMoveIndex = scroller.StartCellViewIndex;
                // The back loop starts from the first visible cell.
                ToGoBackScroll(backCancelToken.Token).Forget();;
            }
            else
            {
                // Leaving the edge zone cancels a running loop; the frame goes back in at the
                // pointer's index when the loop sees the cancel.
                if (isToGoFowardScroll)
                {
                    forwardCancelToken.Cancel();
                    return;
                }

                if (isToGoBackSCroll)
                {
                    backCancelToken.Cancel();
                    return;
                }

                // A swap waits until any cancelled source has been replaced, so it never runs
                // while the frame is out of the list.
                if (forwardCancelToken.IsCancellationRequested == false && backCancelToken.IsCancellationRequested == false)
                {
                    isMoveForwardScroll = false;
                    
                    var currentMoveingIndex = moveingTargetIndex;
                    moveingTargetIndex = index;
                    // moveingTargetIndex moves with the frame, so the next move swaps from its new
                    // place.
                    viewModel.SwapFrame(currentMoveingIndex, index);
                }
            }
        };

        // Clears the highlight once while the description editor is open; otherwise it finds the
        // cell under the pointer and reloads only when the hovered index changes.
        draggableComponent.OnPointerMoveable = (eventData) =>
        {
            if (descriptionInputView.activeSelf == true && hoverCellIndex != null)
            {
                hoverCellIndex = null;
                scroller.ReloadData(scroller.NormalizedScrollPosition);
                return;
            }
            
            ConvertScreenMousePosition(eventData.position, out var newPosition);
            int? hoveredCellIndex = null;
            // No hover right of the content's width minus its right padding, or outside the
            // vertical band from scrollViewBottom to the container height plus scrollViewBottom.
            if (newPosition.x > scroller.Container.rect.width - rightPadding)
            {
                hoveredCellIndex = null;
            }            
            else if (newPosition.y < scrollViewBottom || newPosition.y > scroller.Container.rect.height + scrollViewBottom )
            {
                hoveredCellIndex = null;
            }
            else
            {
                var hoverIndex = GetIndexOnMousePosition(newPosition);
                hoveredCellIndex = hoverIndex;
            }
            
            if(hoverCellIndex != hoveredCellIndex)
            {
                hoverCellIndex = hoveredCellIndex;
                scroller.ReloadData(scroller.NormalizedScrollPosition);
            }
            
        };
    }

    /// <summary>
    /// Both axes are scaled by reference width over screen width: 1080 / 1920 = 0.5625 turns x =
    /// 960 into 540, then the container's anchored x, moved by scrolling, is subtracted to give
    /// content space.
    /// </summary>
    private void ConvertScreenMousePosition(Vector2 eventDataPosition, out Vector2 newPosition)
    {
        var mousePos = 1f / Screen.width * referenceWidth * eventDataPosition;
        newPosition = new Vector2(mousePos.x - scrollContainerRect.anchoredPosition.x, mousePos.y);
    }

    private void SetPreviewListener()
    {
        // A sequence start switches the view into preview mode.
        autoPlayAnimaionPlayer.SequenceStart.AddListener(frame =>
        {
            viewModel.ChangeViewMode(AutoPlayViewMode.Preview);
            Debug.Log("<color=#00FF22>== AutoPlay Animation SequenceStart ==</color>");
        });

        autoPlayAnimaionPlayer.SequenceStop.AddListener(frame =>
        {
            var lastFrameArrayIndex = viewModel.OnChangePlayFrames.Value.Count - 1;
            Debug.Log($"<color=#00FF22>== AutoPlay Animation SequenceStop== {frame.Index} : {lastFrameArrayIndex}</color>");
            
            //preview 강제 탈출 시 실행 하지 않도록 조치.
            if (frame.Index == lastFrameArrayIndex)
            {
                // A stop at the last index while an interior cell is picked in preview comes from
                // a jump to that cell, so the view stays in preview.
                if (viewModel.isPreviewMode && selectedDataIndex > 0 && selectedDataIndex < lastFrameArrayIndex)
                {
                    return;
                }
                
                viewModel.ChangeViewMode(AutoPlayViewMode.Edit);
            }
        });

        autoPlayAnimaionPlayer.SequencePause.AddListener(frame =>
        {
            Debug.Log("<color=#00FF22>== AutoPlay Animation SequencePause ==</color>");
        });

        autoPlayAnimaionPlayer.SequenceResume.AddListener(frame => 
        {
            Debug.Log("<color=#00FF22>== AutoPlay Animation SequenceResume ==</color>");
        });
    }

    /// <summary>
    /// Clears every editor listener and hides the editor, so the next opening starts from a fresh
    /// set bound to the new selection.
    /// </summary>
    private void RemoveEidtorFrameAllListeners()
    {
        nameInputField.onSelect.RemoveAllListeners();
        descriptionInputField.onSelect.RemoveAllListeners();
        descriptionInputCancelButton.onClick.RemoveAllListeners();
        descriptionInputSaveButton.onClick.RemoveAllListeners();
        deleteFrameButton.onClick.RemoveAllListeners();
        
        descriptionInputView.SetActive(false);
    }

    private void RemoveAllPreviewListener()
    {
        autoPlayAnimaionPlayer.SequenceStart.RemoveAllListeners();
        autoPlayAnimaionPlayer.SequenceStop.RemoveAllListeners();
        autoPlayAnimaionPlayer.SequencePause.RemoveAllListeners();
        autoPlayAnimaionPlayer.SequenceResume.RemoveAllListeners();
    }

    /// <summary>
    /// Only the x value is used, so a content-space position is needed, as
    /// ConvertScreenMousePosition gives.
    /// </summary>
    private int GetIndexOnMousePosition(Vector3 position)
    {
        var index = scroller.GetCellViewIndexAtPosition(position.x);
        return index;
    }

    /// <summary>
    /// Takes the dragged frame out of the list and scrolls forward one cell every 50 ms until it
    /// passes the last frame or is cancelled, then puts the frame back.
    /// </summary>
    private async UniTask ToGoFrwardScroll(CancellationToken cancelToken)
    {
        isToGoFowardScroll = true;
        isMoveForwardScroll = true;

        // The frame is held here while it is out of the list; the loop's exits and OnEndDraggable
        // depend on it going back in.
        var targetData = viewModel.OnChangePlayFrames.Value[moveingTargetIndex];
        viewModel.RemoveFrameAt(moveingTargetIndex);

        // With 5 frames and the dragged one at index 2, frameCount drops to 4; starting from
        // visible cell 2 the loop steps through 2 and 3 and stops at 4.
        while (scrollMoveIndex < viewModel.frameCount)
        {
            if (cancelToken.IsCancellationRequested)
            {
                // On cancel the source is replaced and the flag cleared before reinserting, and
                // the frame goes back in at the index under the mouse.
                forwardCancelToken = new CancellationTokenSource();
                isToGoFowardScroll = false;

                if (scrollMoveIndex >= viewModel.frameCount)
                {
                    scrollMoveIndex = viewModel.frameCount;
                    var endCellViewPosition = scroller.GetScrollPositionForCellViewIndex(scrollMoveIndex, EnhancedScroller.CellViewPositionEnum.Before);
                    scroller.SetScrollPositionImmediately(endCellViewPosition);
                }

                ConvertScreenMousePosition(Input.mousePosition, out var mousePosition);
                var newIndex = GetIndexOnMousePosition(mousePosition);
                moveingTargetIndex = newIndex;
                viewModel.InsertFrame(newIndex, targetData);
                return;
            }

            // Each step puts the start of cell scrollMoveIndex at the scroll position.
            var targetCellViewPosition = scroller.GetScrollPositionForCellViewIndex(scrollMoveIndex, EnhancedScroller.CellViewPositionEnum.Before);
            scroller.SetScrollPositionImmediately(targetCellViewPosition);

            await UniTask.Delay(50);
            scrollMoveIndex++;
        }

        forwardCancelToken = new CancellationTokenSource();
        isToGoFowardScroll = false;

        // Running off the end puts the frame back as the last one and scrolls to it.
        if (scrollMoveIndex >= viewModel.frameCount)
        {
            scrollMoveIndex = viewModel.frameCount;
            moveingTargetIndex = scrollMoveIndex;
            viewModel.InsertFrame(scrollMoveIndex, targetData);
            var targetCellViewPosition = scroller.GetScrollPositionForCellViewIndex(scrollMoveIndex, EnhancedScroller.CellViewPositionEnum.Before);
            scroller.SetScrollPositionImmediately(targetCellViewPosition);
        }
        // The frame is reinserted only on cancel or on reaching the end; either way the visible
        // cells are rebuilt.
        scroller.ReloadData(scroller.NormalizedScrollPosition);
    }

    /// <summary>
    /// The backward twin of ToGoFrwardScroll: it steps down from the first visible cell using each
    /// cell's After position and, on reaching index 0, puts the frame back at the front.
    /// </summary>
    private async UniTask ToGoBackScroll(CancellationToken cancelToken)
    {
        isToGoBackSCroll = true;
        isMoveForwardScroll = false;

        // The dragged frame leaves the list here until the loop reinserts it.
        var targetData = viewModel.OnChangePlayFrames.Value[moveingTargetIndex];
        viewModel.RemoveFrameAt(moveingTargetIndex);

        while (scrollMoveIndex >= 0)
        {
            if (cancelToken.IsCancellationRequested)
            {
                backCancelToken = new CancellationTokenSource();
                isToGoBackSCroll = false;

                // A cancel at or below index 0 first scrolls to the very start, then the frame
                // goes back in at the index under the mouse.
                if (scrollMoveIndex <= 0)
                {
                    scrollMoveIndex = 0;
                    scroller.SetScrollPositionImmediately(0);
                }
                
                ConvertScreenMousePosition(Input.mousePosition, out var mousePosition);
                var newIndex = GetIndexOnMousePosition(mousePosition);
                moveingTargetIndex = newIndex;
                viewModel.InsertFrame(newIndex, targetData);
                return;
            }

            // Each step aligns on the After edge of cell scrollMoveIndex, stepping down one index
            // every 50 ms.
            var targetCellViewPosition = scroller.GetScrollPositionForCellViewIndex(scrollMoveIndex, EnhancedScroller.CellViewPositionEnum.After);
            scroller.SetScrollPositionImmediately(targetCellViewPosition);

            await UniTask.Delay(50);
            scrollMoveIndex--;
        }

        backCancelToken = new CancellationTokenSource();
        isToGoBackSCroll = false;

        // Once the loop passes index 0 the frame goes in at the front and the list scrolls fully
        // back.
        if (scrollMoveIndex <= 0)
        {
            scrollMoveIndex = 0;
            moveingTargetIndex = scrollMoveIndex;
            viewModel.InsertFrame(scrollMoveIndex, targetData);
            scroller.SetScrollPositionImmediately(0);
        }
        scroller.ReloadData(scroller.NormalizedScrollPosition);
    }

    /// <summary>
    /// Builds a frame from the camera pose and the captured PNG, adds it, then writes the bytes to
    /// the temporary folder and records the file path on the frame.
    /// </summary>
    private async UniTask CreateAutoPlayFrame(byte[] bytes)
    {
        // The pose comes from the POV controller's world position and the camera manager's
        // rotation; the final argument is 0 for the first frame and 1 for any later one.
        var playFrame = new AutoPlayFrame(null, null, smoothCameraManager.povController.WorldPosition, 0,
            new List<Quaternion>() {smoothCameraManager.transform.rotation}, AutoPlayFrameTransitionMode.SlideShow,
            viewModel.frameCount == 0 ? 0 : 1);

        //임시캐시
        var texture = new Texture2D(160, 90);
        // LoadImage replaces the texture's size with the decoded image's, so the 160 by 90 size is
        // only a starting value.
        texture.LoadImage(bytes);
        playFrame.SethumbnailTexture(texture);
        // The frame is added before the file write, so it shows at once while its local path is
        // still unset.
        viewModel.AddFrame(playFrame);

        //임시파일로 디바이스 저장
        var tempFolderPath = studioSceneEnvSO.tempItemResourceFolderPath;

        // Creates the temporary folder the first time it is missing.
        if (!Directory.Exists(tempFolderPath))
        {
            Directory.CreateDirectory(tempFolderPath);
        }

        // The file name takes a new GUID, so a frame added after a deletion keeps its own file.
        var tempFileName = $"autoPlayFrame_thumbnial_{Guid.NewGuid()}";
        tempFolderPath = Path.Combine(tempFolderPath, tempFileName + ".png");
        // The frame's local path is set only after the write finishes; if the write throws, it
        // stays unset.
        await File.WriteAllBytesAsync(tempFolderPath, bytes);
        playFrame.SetThumbnailLocalPath(tempFolderPath);

        // Normalized position 1 scrolls to the end, where the new frame was added.
        scroller.ReloadData(1);
    }
}
