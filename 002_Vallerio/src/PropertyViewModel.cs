/*
 * Feeds the property panel. When the gazed-at state machine changes, it posts that machine's
 * tracker list and asset type. It also wires the panel's widgets so the state machine knows when
 * the user is typing, picking a color, toggling or changing a dropdown.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Vallerio.SpaceMaker;
using Vallerio.SpaceMaker.Authoring;
using VallerioUtils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PropertyViewModel : Injector, ISpreadProperty
{
    public Event<List<PropertyTracker>> Components = new Event<List<PropertyTracker>>();
    public Event<AssetType> AssetTypeInfo = new Event<AssetType>();

    /// <summary>
    /// This is static and shared by every instance, so at most one input-field state write is
    /// scheduled per frame across all boxes.
    /// </summary>
    private static int eventOccuredFrame = -1;

    public StateMachine GazeAtStateMachine { get; private set; }
    public bool IsColorPickerOpened { get; set; }
    public bool IsDropDownOpened { get; set; }

    private bool isEditing = false;

    protected PropertyViewModel()
    {
    }

    void ISpreadProperty.ToSpread(StateMachine stateMachine)
    {
        GazeAtStateMachine = stateMachine;
        // A null or destroyed state machine fails this check, so null components and
        // AssetType.None are posted instead of a lookup.
        AssetAttributeGroup assetAttribute = stateMachine ? stateMachine.GetComponent<AssetAttributeGroup>() : null;
        ExportHelper exportHelper = stateMachine ? stateMachine.GetComponent<ExportHelper>() : null;
        Components.Post(assetAttribute != null ? assetAttribute.propertyGroup : null);
        AssetTypeInfo.Post(exportHelper != null ? exportHelper.AssetType : AssetType.None);
    }

    public void BindEvent(PropertyItemBox box)
    {
        var inputfields = new List<TMP_InputField>();
        box.GetComponentsInChildren<TMP_InputField>(true, inputfields);
        // These lambdas read GazeAtStateMachine when the event fires, not when they are bound, so
        // they act on whichever machine is gazed at by then.
        inputfields.ForEach(inputField =>
        {
            inputField.onSelect.AddListener(_ =>
            {
                isEditing = true;
                SendInputFieldState();
            });

            inputField.onDeselect.AddListener(_ =>
            {
                isEditing = false;
                SendInputFieldState();
            });

            inputField.onEndEdit.AddListener(_ =>
            {
                isEditing = false;
                SendInputFieldState();
            });
        });

        var colorPickers = box.GetComponentsInChildren<ColorPropertyItem>();
        foreach (var colorPicker in colorPickers)
        {
            colorPicker.BindColorPickerOpenEvent(() => { GazeAtStateMachine.isColorPickerOpened = true; },
                () => { GazeAtStateMachine.isColorPickerOpened = false; });
        }

        var toggles = box.GetComponentsInChildren<Toggle>();
        foreach (var toggle in toggles)
        {
            toggle.onValueChanged.AddListener(_ => { GazeAtStateMachine.isToggleClicked = true; });
        }

        var dropdowns = box.GetComponentsInChildren<TMP_Dropdown>();
        foreach (var dropdown in dropdowns)
        {
            dropdown.onValueChanged.AddListener(_ => { GazeAtStateMachine.isDropdownValueChanged = true; });
        }
    }

    private async void SendInputFieldState()
    {
        // Only the first call in a frame schedules a write; later calls in that frame return.
        // Their isEditing change is still picked up, because the write happens after the yield.
        // Moving focus from field A to B in one frame fires A's deselect (false) and B's select
        // (true), and only true is written a frame later.
        if (eventOccuredFrame != Time.frameCount)
        {
            eventOccuredFrame = Time.frameCount;

            await UniTask.Yield();
            GazeAtStateMachine.isPropertyViewSelected = isEditing;
        }
    }
}
