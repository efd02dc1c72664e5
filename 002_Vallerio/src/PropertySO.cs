/*
 * An asset that holds the prefabs for a property panel box and for each kind of property row, plus
 * a title per tracker type. GenerateItemBox creates a box under the given parent and binds it to
 * the tracker. It sets the box title, wires its remove button, fills its content area with one row
 * per property item, and then adds a UIFocusShifter. GenerateItems maps each PropertyItemType to
 * its prefab and hands the whole tracker to the new row's binder.
 */
using Cysharp.Threading.Tasks;
using Vallerio.SpaceMaker;
using UnityEngine;

[CreateAssetMenu(fileName = "PropertySO", menuName = "ScriptableObjects/PropertySO", order = 2)]
public class PropertySO : ScriptableObject
{
    [SerializeField]
    [Header("Property Item Box")]
    private GameObject propertyItemBox;

    [SerializeField]
    [Header("Transform Item")]
    private GameObject positionItem;

    [SerializeField]
    private GameObject rotationItem;

    [SerializeField]
    private GameObject scaleItem;

    [SerializeField]
    [Header("RectTransform Item")]
    private GameObject rectPositionItem;

    [SerializeField]
    private GameObject rectRotationItem;

    [SerializeField]
    private GameObject rectSizeItem;

    [SerializeField]
    [Header("Appearance Item")]
    private GameObject colorItem;

    [SerializeField]
    private GameObject transparencyItem;

    [SerializeField]
    [Header("Animation Item")]
    private GameObject animTypeItem;

    [SerializeField]
    private GameObject animNameItem;

    [SerializeField]
    private GameObject animEaseTypeItem;

    [SerializeField]
    private GameObject animDurationItem;

    [SerializeField]
    private GameObject animLoopItem;

    [SerializeField]
    private GameObject animDelayItem;

    [SerializeField]
    private GameObject animDirectionItem;

    [SerializeField]
    [Header("Video URL")]
    private GameObject videoUrlItem;

    [SerializeField]
    [Header("Image URL")]
    private GameObject imageUrlItem;

    [SerializeField]
    [Header("Text")]
    private GameObject textContentItem;

    [SerializeField]
    private GameObject textFontTypeItem;

    [SerializeField]
    private GameObject textColorItem;

    [SerializeField]
    private GameObject textAlignItem;

    /// <summary>
    /// Box titles keyed by tracker type; Style and Style3D both show "Appearance".
    /// </summary>
    [Space(10)]
    [Header("Naming")]
    [SerializeField]
    private SerializableDictionary<TrackerType, string> PropertyItemBoxNaming = new SerializableDictionary<TrackerType, string>
        {

            { TrackerType.Transform, "Transform"},
            { TrackerType.RectTransform, "RectTransform"},
            { TrackerType.Style, "Appearance"},
            { TrackerType.Style3D, "Appearance"},
            { TrackerType.VideoURL, "Video URL"},
            { TrackerType.Image, "Image"},
            { TrackerType.Text, "Text"},
            { TrackerType.Animation, "Animation"},

        };

    /// <summary>
    /// Returns the PropertyItemBox component of the new box; itemBox stays null when BoxGo is null.
    /// </summary>
    public PropertyItemBox GenerateItemBox(PropertyTracker tracker, Transform parent = null)
    {
        PropertyItemBox itemBox = null;

        var BoxGo = Instantiate(this.propertyItemBox, parent);

        if (BoxGo != null) { 
            // The binder on the box is optional, hence the null-conditional call; rows are bound
            // separately in GenerateItems.
            BoxGo.GetComponent<IPropertyTrackerBinder>()?.ToBind(tracker);
            itemBox = BoxGo.GetComponent<PropertyItemBox>();
            // For a type missing from the map, TryGetValue leaves name null and the title text is
            // set to null.
            this.PropertyItemBoxNaming.TryGetValue(tracker.type, out string name);
            itemBox.Title.text = name;
            
            // The remove button's visibility follows tracker.IsRemovable; the async callback runs
            // only when the user presses it.
            itemBox.ConfigRemoveButton(tracker.IsRemovable, async () =>
            {
                // The GameObject is captured first because the tracker component is being
                // destroyed and must not be read afterwards.
                GameObject assetObj = tracker.gameObject;
                
                tracker.DestroyTracker();
                // Unity's overloaded == reports a destroyed component as null, so this waits until
                // the destruction has happened before the asset's listeners and broker are told
                // the component list changed.
                await UniTask.WaitUntil(() => tracker == null);
                // After the component is gone: notify the attribute group, clear the state
                // machine's animations, then push the state machine to the broker so tracker lists
                // refresh.
                assetObj.GetComponent<AssetAttributeGroup>().OnComponentUpdate.Invoke();

                assetObj.GetComponent<AssetStateMachine>().ClearAnimations();
                StateMachine stateMachine = assetObj.GetComponent<AssetStateMachine>();
                UniversalStateBroker.Instance(assetObj).OnUpdateTrackers(stateMachine);
            });

            // Rows go into the box's Content transform, not the box root, so they sit inside its
            // layout.
            GenerateItems(tracker, itemBox.Content);

            // Added last, after the box and all its rows exist.
            BoxGo.AddComponent<UIFocusShifter>();
        }

        return itemBox;
    }

    /// <summary>
    /// Creates rows in the order of tracker.propertyItems, each parented to box; types without a
    /// case fall to the default branch.
    /// </summary>
    private void GenerateItems(PropertyTracker tracker, Transform box)
    {
        foreach (var item in tracker.propertyItems)
        {
            GameObject newItem;
            switch (item.type)
            {
                case PropertyItemType.Position:
                    newItem = Instantiate(this.positionItem, box);
                    break;
                case PropertyItemType.Rotation:
                    newItem = Instantiate(this.rotationItem, box);
                    break;
                case PropertyItemType.Scale:
                    newItem = Instantiate(this.scaleItem, box);
                    break;
                case PropertyItemType.RectPosition:
                    newItem = Instantiate(this.rectPositionItem, box);
                    break;
                case PropertyItemType.RectRotation:
                    newItem = Instantiate(this.rectRotationItem, box);
                    break;
                case PropertyItemType.RectSize:
                    newItem = Instantiate(this.rectSizeItem, box);
                    break;
                case PropertyItemType.Color:
                    newItem = Instantiate(this.colorItem, box);
                    break;
                case PropertyItemType.Transparency:
                    newItem = Instantiate(this.transparencyItem, box);
                    break;
                case PropertyItemType.AnimType:
                    newItem = Instantiate(this.animTypeItem, box);
                    break;
                case PropertyItemType.AnimName:
                    newItem = Instantiate(this.animNameItem, box);
                    break;
                case PropertyItemType.AnimEaseType:
                    newItem = Instantiate(this.animEaseTypeItem, box);
                    break;
                case PropertyItemType.AnimDuration:
                    newItem = Instantiate(this.animDurationItem, box);
                    break;
                case PropertyItemType.AnimLoop:
                    newItem = Instantiate(this.animLoopItem, box);
                    break;
                case PropertyItemType.AnimDelay:
                    newItem = Instantiate(this.animDelayItem, box);
                    break;
                case PropertyItemType.AnimDirection:
                    newItem = Instantiate(this.animDirectionItem, box);
                    break;
                case PropertyItemType.VideoURL:
                    newItem = Instantiate(this.videoUrlItem, box);
                    break;
                case PropertyItemType.ImageURL:
                    newItem = Instantiate(this.imageUrlItem, box);
                    break;
                case PropertyItemType.TextContent:
                    newItem = Instantiate(this.textContentItem, box);
                    break;
                case PropertyItemType.TextFontType:
                    newItem = Instantiate(this.textFontTypeItem, box);
                    break;
                case PropertyItemType.TextColor:
                    newItem = Instantiate(this.textColorItem, box);
                    break;
                case PropertyItemType.TextAlign:
                    newItem = Instantiate(this.textAlignItem, box);
                    break;
                default:
                    newItem = null;
                    break;
            }

            // Every row prefab needs an IPropertyTrackerBinder; it receives the whole tracker, not
            // the single item, and picks its own values from it.
            newItem.GetComponent<IPropertyTrackerBinder>().ToBind(tracker);
        }
    }
}
