/*
 * Acts as the scene's single hub between user input, the selected objects and the editor services.
 * Selected StateMachines are held in a reactive dictionary keyed by id, and its add, remove and
 * reset notifications feed the property view, clear machine state and detach the gizmo. Delete,
 * copy, paste, undo and redo go through the injected RedoUndoScope and Clipboard, while pointer
 * events and transform updates are forwarded to every selected machine. While enabled, a coroutine
 * passes key input to one idle state each frame, and raising a play or preview flag deselects
 * everything and hides the gizmo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VallerioUtils;
using VallerioXR.Extension;
using Vallerio.SpaceMaker;
using Vallerio.SpaceMaker.RedoUndo;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

public class UniversalStateBroker : InSceneUniqueBehaviour, IStateBroker
{
    /// <summary>
    /// Receives the selected machine so the property view can show it, or null to empty it.
    /// </summary>
    [DI(DIScope.Scene, DIComponent.StudioScene, typeof(PropertyViewModel))]
    private ISpreadProperty ISpreadProperty { get; }

    [DI(DIScope.Scene, DIComponent.StudioScene, null)]
    private RedoUndoScope RedoUndoScope { get; }

    [DI(DIScope.Scene, DIComponent.StudioScene, null)]
    private Clipboard Clipboard { get; }

    [SerializeField] private SmoothCameraManager smoothCameraManager;
    private Coroutine keyControlCoroutine;
    public static UniversalStateBroker Instance(GameObject go) => Instance<UniversalStateBroker>(go);
    /// <summary>
    /// The injector is called at construction time, ahead of any Unity callback that uses the
    /// DI-attributed services.
    /// </summary>
    public UniversalStateBroker() => InjectorImpl.ProcessInject(this);

    private Gizmo gizmo => Gizmo.Instance(gameObject);

    private KeyControlAdapter KeyAdapter { get; } = new KeyControlAdapter().EmbeddingRedoUndo();

    /// <summary>
    /// Built once per broker and configured with this GameObject on every OnEnable.
    /// </summary>
    private BaseState CurrentState { get; } = Build();

    private readonly ReactiveDictionary<int, StateMachine> targetMachines = new();

    public ReactiveDictionary<int, StateMachine> TargetMachines => targetMachines;

    /// <summary>
    /// Returns the first machine in enumeration order and throws ArgumentOutOfRangeException when
    /// nothing is selected, so check IsTargetValid first.
    /// </summary>
    public StateMachine TargetMachine => targetMachines.Values.ToList()[0];

    /// <summary>
    /// Must remain a LiveEvent&lt;bool&gt;, because OnEnable, OnDisable and SetPlayFlag cast it to
    /// that type.
    /// </summary>
    public Event<bool> IsPlayAnimation { get; set; } = new LiveEvent<bool>();
    Event<bool> IStateBroker.IsPlayPreview { get; set; } = new LiveEvent<bool>();

    /// <summary>
    /// Creates a fresh Context holding an IdleState and returns whatever that context finds for
    /// StateType.Idle.
    /// </summary>
    private static BaseState Build()
    {
        // Construct contexts of FSM
        var fsmAllContext = new Context();
        fsmAllContext.AddAll(new IdleState(fsmAllContext, StateType.None));

        return fsmAllContext.Find(StateType.Idle);
    }

    protected override void Awake()
    {
        base.Awake();

        // AddTo ties each subscription to this component's lifetime, so subscribing once in Awake
        // avoids duplicate handlers across disable and enable cycles.
        OnConfig();
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        CurrentState.Config(gameObject);
        ((LiveEvent<bool>)((IStateBroker)this).IsPlayAnimation).AddObserver(this, ChangeStateOnPlayEvent);
        ((LiveEvent<bool>)((IStateBroker)this).IsPlayPreview).AddObserver(this, ChangeStateOnPlayEvent);
        ((IStateBroker)this).StartKeyControl();
    }

    private void OnDisable()
    {
        ((LiveEvent<bool>)((IStateBroker)this).IsPlayAnimation).RemoveAllObserver(this);
        ((LiveEvent<bool>)((IStateBroker)this).IsPlayPreview).RemoveAllObserver(this);
        ((IStateBroker)this).StopKeyControl();
    }

    /// <summary>
    /// With an id, only that entry is removed and OnTargetRemove clears its state. Without an id,
    /// each machine's state is cleared here first, because Clear raises only a reset notification,
    /// which does not touch individual machines.
    /// </summary>
    public void ClearTarget(int? id = null)
    {
        if (id != null)
        {
            targetMachines.Remove(id.Value);
            return;
        }

        foreach (var (_, machine) in targetMachines)
            OnStateClear(machine);
        targetMachines.Clear();
    }

    public void TargetClearExcept(params int[] ids)
    {
        // Snapshotting the keys lets entries be removed without changing the collection being
        // enumerated. For example, keys {1,2,3} with ids {2} removes 1 and 3, each firing
        // OnTargetRemove. A null ids array keeps nothing.
        var toRemoveIds = targetMachines.Keys.ToHashSet();

        foreach (var id in ids ?? Array.Empty<int>())
            toRemoveIds.Remove(id);

        foreach (var id in toRemoveIds)
            targetMachines.Remove(id);
    }

    public void MoveAndLookAtGameObject(GameObject go)
    {
        var nearestMarker = smoothCameraManager.KnnManager.FindNearest(go.transform.position);
        // If the object sits exactly on the marker, the direction is zero and Unity's LookRotation
        // yields the identity rotation.
        var rotation = Quaternion.LookRotation(go.transform.position - nearestMarker.transform.position);
        smoothCameraManager.WarpToPose(nearestMarker.transform.position, rotation);
    }

    private void OnConfig()
    {
        targetMachines.ObserveAdd().Subscribe(OnTargetAdd).AddTo(this);
        targetMachines.ObserveRemove().Subscribe(OnTargetRemove).AddTo(this);
        targetMachines.ObserveReplace().Subscribe(OnTargetReplace).AddTo(this);
        targetMachines.ObserveReset().Subscribe(OnTargetReset).AddTo(this);
    }

    private void OnTargetAdd(DictionaryAddEvent<int, StateMachine> e)
    {
        // Only the property view is updated here; Ensure is what points the gizmo at a newly added
        // machine.
        ISpreadProperty.ToSpread(e.Value);
    }

    private void OnTargetRemove(DictionaryRemoveEvent<int, StateMachine> e)
    {
        OnStateClear(e.Value);
    }

    private void OnTargetReplace(DictionaryReplaceEvent<int, StateMachine> e)
    {
    }

    /// <summary>
    /// Raised by Clear: empties the property view and detaches the gizmo from any object.
    /// </summary>
    private void OnTargetReset(Unit unit)
    {
        ISpreadProperty.ToSpread(null);
        gizmo.OnUpdateTargetObject.Invoke(null);
    }

    public void OnUpdateTrackers(StateMachine machine)
    {
        ISpreadProperty.ToSpread(machine);
    }

    private void OnStateClear(StateMachine m)
    {
        // Unity's bool conversion skips destroyed machines as well as null ones.
        if (m) m.StateClear(CommandSource.UniversalEvnet);
    }

    /// <summary>
    /// Makes id the only selection by removing every other entry first. Only a fresh add moves the
    /// gizmo, so ensuring an id that is already selected changes nothing further. A null or
    /// destroyed machine empties the property view instead, and id stays selected if it already
    /// was.
    /// </summary>
    void IStateBroker.Ensure(int id, StateMachine machine)
    {
        TargetClearExcept(id);

        if (machine)
        {
            if (targetMachines.TryAdd(id, machine))
                gizmo.OnUpdateTargetObject.Invoke(machine.gameObject);
        }
        else
        {
            ISpreadProperty.ToSpread(null);
        }
    }

    void IStateBroker.Neglect(int id)
    {
        ClearTarget(id);
    }

    void IStateBroker.OnClickAtWorld()
    {
        ClearTarget();
    }

    void IStateBroker.StartKeyControl()
    {
        ((IStateBroker)this).StopKeyControl();
        // Stopping any running loop first guarantees at most one key loop, even when this is
        // started twice.
        keyControlCoroutine = StartCoroutine(UpdateKeyControl());
    }

    void IStateBroker.StopKeyControl()
    {
        if (keyControlCoroutine != null)
        {
            StopCoroutine(keyControlCoroutine);
            keyControlCoroutine = null;
        }
    }

    private IEnumerator UpdateKeyControl()
    {
        // WaitWhile checks the predicate once per frame, and because it always returns true the
        // coroutine never ends. It therefore acts as a per-frame hook that visits CurrentState
        // until StopKeyControl stops it.
        yield return new WaitWhile(() =>
        {
            KeyAdapter.OnVisit(CurrentState);
            return true;
        });
    }

    public bool IsTargetValid()
    {
        return targetMachines.Values != null && targetMachines.Values.Count != 0;
    }

    public void CommandInstantiate(StateMachine stateMachine)
    {
        // Passing false, as paste does, records a creation rather than a deletion. The machine
        // must have a parent transform.
        RedoUndoScope.Push(
            new RecycleAction(
                stateMachine.gameObject,
                stateMachine.transform.parent.gameObject,
                false
            )
        );
    }

    public void CommandDelete(StateMachine stateMachine)
    {
        ((IStateBroker)this).OnClickAtWorld();
        RedoUndoScope.Push(
            new RecycleAction(
                stateMachine.gameObject,
                stateMachine.transform.parent.gameObject,
                true
            )
        );
        RecycleBin.Instance.Insert(stateMachine.gameObject);
    }

    public void CommandDelete()
    {
        if(IsTargetValid())
        {
            // Every object is recorded in one undo action under the first object's parent.
            List<GameObject> objs = targetMachines.Values.Select(machine => machine.gameObject).ToList();
            
            RedoUndoScope.Push(
                new RecycleAction(
                    objs,
                    objs[0].transform.parent.gameObject,
                    true
                )
            );
            
            objs.ForEach(obj => RecycleBin.Instance.Insert(obj)
            );
        }
    }

    public void CommandRedo()
    {
        // Checking availability first makes an empty history a no-op.
        if(RedoUndoScope.AvailableRedo.Value)
            RedoUndoScope.Redo();
    }
    
    public void CommandUndo()
    {
        if(RedoUndoScope.AvailableUndo.Value)
            RedoUndoScope.Undo();
    }

    public void CommandCopy()
    {
        if(IsTargetValid())
        {
            List<GameObject> objs = targetMachines.Values.Select(machine => machine.gameObject).ToList();
            
            // Only the first selected machine is copied, even when several are selected.
            CommandCopy(objs[0].GetComponent<StateMachine>());
        }
        
    }
    
    public void CommandCopy(StateMachine stateMachine)
    {
        // Nothing is duplicated here: the repo keeps CopyAndPaste as its callback, and the copy
        // happens only when CommandPaste executes it.
        Clipboard.RepoData = new CBStateMachineRepo(stateMachine, CopyAndPaste);
    }

    public void CommandPaste()
    {
        // Does nothing when nothing has been copied yet.
        Clipboard.RepoData?.Execute();
    }

    private void CopyAndPaste(StateMachine stateMachine)
    {
        // The duplicate is recorded as an undoable creation under its own parent.
        var obj = stateMachine.CopyAndPaste();
        RedoUndoScope.Push(
            new RecycleAction(
                obj,
                obj.transform.parent.gameObject,
                false
            )
        );
    }

    public void PushTransformAction(TransformAction action)
    {
        RedoUndoScope.Push(action);
    }

    public void PassOnBeginDragEvent(PointerEventData eventData)
    {
        foreach (var (_, machine) in targetMachines)
        {
            machine.OnBeginDrag(eventData);
            // OnEndDrag leaves this flag set; only the parameterless PassOnPointerUpEvent resets
            // it.
            machine.isGizmoDragging = true;
        }
    }

    public void PassOnDragEvent(PointerEventData eventData)
    {
        foreach (var (_, machine) in targetMachines)
        {
            machine.OnDrag(eventData);
        }
    }

    public void PassOnEndDragEvent(PointerEventData eventData)
    {
        foreach (var (_, machine) in targetMachines)
        {
            machine.OnEndDrag(eventData);
        }
    }

    public void PassOnPointerDownEvent(PointerEventData eventData)
    {
        foreach (var (_, machine) in targetMachines)
        {
            machine.OnPointerDown(eventData);
        }
    }

    public void PassOnPointerUpEvent(PointerEventData eventData)
    {
        foreach (var (_, machine) in targetMachines)
        {
            machine.OnPointerUp(eventData);
        }
    }

    public void PassOnPointerUpEvent()
    {
        foreach (var (_, machine) in targetMachines)
        {
            machine.isGizmoDragging = false;
        }
    }

    public void SetPlayFlag(bool isPlay)
    {
        ((LiveEvent<bool>)((IStateBroker)this).IsPlayAnimation).Post(isPlay);
    }

    public void SetPreviewFlag(bool isPreview)
    {
        ((LiveEvent<bool>)((IStateBroker)this).IsPlayPreview).Post(isPreview);
    }

    public void UpdatePosition(Vector3 position)
    {
        foreach (var (_, machine) in targetMachines)
        {
            // Every target receives the same world position, so several selected objects end up
            // stacked at one point.
            machine.transform.position = position;
        }
    }

    public void UpdateRotation(Transform tf)
    {
        foreach (var (_, machine) in targetMachines)
        {
            // Only the world rotation is copied, and every target gets the same absolute
            // orientation.
            machine.transform.rotation = tf.rotation;
        }
    }

    public void UpdateLocalScale(Vector3 scale)
    {
        foreach (var (_, machine) in targetMachines)
        {
            // Local scale is applied, so objects with differently scaled parents end up at
            // different world sizes.
            machine.transform.localScale = scale;
        }
    }

    public void DisableMapKeyInput()
    {
        StudioCameraCanvas.Instance(gameObject).StopInputKeyEvent();
    }

    public void EnableMapKeyInput()
    {
        StudioCameraCanvas.Instance(gameObject).StartInputKeyEvent();
    }

    /**
     * Prevent to transform when playing
     */
    private void ChangeStateOnPlayEvent(bool isPlay)
    {
        // On start, each target returns to Idle before deselection so none is left mid-transform,
        // and the gizmo is hidden. On stop, the gizmo returns to select mode, but nothing is
        // reselected.
        if (isPlay)
        {
            foreach (var (_, machine) in targetMachines)
                machine.ChangeState(StateType.Idle);
            ClearTarget();
            gizmo.OnSetGizmoType.Invoke(GizmoType.None);
        }
        else
        {
            gizmo.OnSetGizmoType.Invoke(GizmoType.Select);
        }
    }
}
