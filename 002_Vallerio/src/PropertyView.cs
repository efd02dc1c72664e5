/*
 * Shows one property box per tracker of the selected object, plus an add-animation button area.
 * While enabled it observes the view model's Components list; each notification rebuilds the boxes
 * and recomputes whether the add button is visible. OnDisable removes the observer. The view model
 * is supplied through the DI attribute.
 */
using System.Collections.Generic;
using Vallerio.SpaceMaker;
using UnityEngine;
using UnityEngine.UI;

public class PropertyView : InjectorBehaviour
{
    [SerializeField]
    private PropertySO propertySO;

    [SerializeField]
    private Transform contentArea;

    [SerializeField]
    public GameObject addBtnArea;

    private AddAnimationButton addPropertiesBtn;
    public System.Action OnAddAnimation;

    [SerializeField]
    private GameObject dim;

    /// <summary>
    /// The add button shows only while the number of animation trackers is below this; with the
    /// default 1 it hides once one animation tracker exists.
    /// </summary>
    [SerializeField]
    private int animThreshold = 1;
    
    public IInputBroker IInputBroker => InputBroker.Instance(this.gameObject);

    [DI(DIScope.object_gameObject, DIComponent.StudioScene, null)]
    PropertyViewModel PropertyViewModel { get; }

    public AddAnimationButton AddPropertiesBtn => this.addPropertiesBtn;


    public void Awake()
    { 
        // Awake forwards the child button's add request to this view's OnAddAnimation, read at
        // click time so handlers assigned later are still reached; the area starts hidden.
        this.addPropertiesBtn = this.addBtnArea.GetComponentInChildren<AddAnimationButton>();
        this.addPropertiesBtn.OnAddAnimation = ()=>
        {
            this.OnAddAnimation();
        };
        this.addBtnArea.SetActive(false);
    }

    public void OnEnable()
    {
        this.PropertyViewModel.Components.AddObserver(this, trackers =>
        {
            this.UpdateProperties(trackers);
            this.SetAddButtonVisibility(trackers);
            
            // 오브젝트 목록이 추가되고(box가 추가됨) componenet Box의 버튼이 비활성화되는 이슈가 있어 hiararchy 순서를 고려함
            this.addBtnArea.transform.SetAsLastSibling();
        });
    }

    public void OnDisable()
    {
        this.PropertyViewModel.Components.RemoveAllObserver(this);
    }

    public void SetAddButtonVisibility(List<PropertyTracker> trackers)
    {
        // No trackers at all means nothing is selected to add to, so the area is hidden.
        if(trackers == null || trackers.Count == 0)
        {
            this.addBtnArea.gameObject.SetActive(false);
            return;
        }

        var animTrackers = trackers.FindAll((t) => t.type == TrackerType.Animation);

        if(animTrackers == null)
        {
            this.addBtnArea.SetActive(true);
            return;
        }

        // Example with animThreshold 1: zero animation trackers gives 0 < 1, so the area shows;
        // one gives 1 < 1, so it hides.
        this.addBtnArea.SetActive(animTrackers.Count < this.animThreshold? true: false);
    }

    private readonly List<PropertyItemBox>  propertyBoxes = new List<PropertyItemBox> ();

    private void UpdateProperties(List<PropertyTracker> trackers)
    {
        // Boxes are rebuilt only when Components reports IsNew; otherwise the existing boxes stay
        // as they are.
        if (!this.PropertyViewModel.Components.IsNew) return;

        // Old boxes are destroyed before new ones are made, so a null or empty tracker list just
        // clears the panel.
        foreach (var box in this.propertyBoxes)
        { 
            Destroy(box.gameObject);
        }

        propertyBoxes.Clear();

        foreach(var tracker in trackers == null ? new List<PropertyTracker> () : trackers)
        {
            var boxComponent = this.propertySO.GenerateItemBox(tracker, this.contentArea);
            
            this.propertyBoxes.Add(boxComponent);
            // Each new box is passed to the view model to hook its events.
            this.PropertyViewModel.BindEvent(boxComponent);
        }
        
    }

    /// <summary>
    /// True shows the dim overlay over the panel, false hides it.
    /// </summary>
    public void SetViewInteractability(bool isDisable)
    {
        this.dim.SetActive(isDisable);
    }
}
