/*
 * Runs a step-by-step quick guide from a ScriptableObject asset. Init instantiates the dim overlay
 * and guide view under a parent and wires their callbacks. ConfigTargetAreas fills the per-step UI
 * target list, and ShowGuideView configures the view from guideDataArr and guideTargetAreas at the
 * same index. Completing a step advances CurrentIndex through indexCompleteEvent. Closing early
 * jumps to the last step; the close after that ends the guide, destroys the instances and stores a
 * PlayerPrefs flag that turns IsGuideEnabled off.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using EnhancedUI.EnhancedScroller;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

[Serializable]
public class QuickGuideData
{
    public string titleBufferType;
    public string descBufferType;
    public Vector2 size;
    public Vector3 position;
    public BubbleTailType tailType;
    public bool isFocusShown;
    public bool isLearnMoreBtnEnabled;
    public bool isStartBtnEnabled;
    public bool isDoneBtnEnabled;
    
    /// <summary>
    /// Copy constructor, so ShowLastGuide can change tail and position without altering the
    /// serialized entry in the asset.
    /// </summary>
    public QuickGuideData(QuickGuideData quickGuideData)
    {
        this.titleBufferType = quickGuideData.titleBufferType;
        this.descBufferType = quickGuideData.descBufferType;
        this.size = quickGuideData.size;
        this.position = quickGuideData.position;
        this.tailType = quickGuideData.tailType;
        this.isFocusShown = quickGuideData.isFocusShown;
        this.isLearnMoreBtnEnabled = quickGuideData.isLearnMoreBtnEnabled;
        this.isStartBtnEnabled = quickGuideData.isStartBtnEnabled;
        this.isDoneBtnEnabled = quickGuideData.isDoneBtnEnabled;
    }
}

[CreateAssetMenu(fileName = "QuickGuideSO", menuName = "ScriptableObjects/QuickGuideSO", order = 2)]
public class QuickGuideSO : ScriptableObject
{
    // Quick Guide Start
    [SerializeField]
    private QuickGuideData[] guideDataArr = new QuickGuideData[8];
    
    [SerializeField]
    private GameObject guideViewPrefab;

    [SerializeField]
    private GameObject dimPrefab;
    
    [SerializeField]
    private List<GuideTargetArea> guideTargetAreas = new List<GuideTargetArea>();
    
    private QuickGuideView guideView;
    private GameObject dim;
    private const string BUKCHON_TITLE_STR = "북촌한옥마을";
    private const string MARRONNIRE_TITLE_STR = "마로니에공원";
    private const string DISABLE_QUICK_GUIDE_STR = "DISABLE_QUICK_GUIDE";
    private const string PROJECT_LOAD_SCENE = "ProjectLoadScene";
    private const string XR_STUDIO_SCENE = "XRStudioScene";

    /// <summary>
    /// Index of the step being shown; set by indexCompleteEvent and by close handling, and also the
    /// source of the position used by ShowLastGuide.
    /// </summary>
    public int CurrentIndex { get; private set; }
    public string BUKCHON_TITLE => BUKCHON_TITLE_STR;
    public string MARRONNIRE_TITLE => MARRONNIRE_TITLE_STR;
    public string DISABLE_QUICK_GUIDE => DISABLE_QUICK_GUIDE_STR;
    private string DOCS_URL = "https://docs.studio.example/";

    [HideInInspector]
    public UnityEvent<int> indexCompleteEvent;
    // Quick Guide End

    [HideInInspector]
    public UnityEvent guideEndEvent;

    [Header("Editor Config")]
    [SerializeField]
    private bool disableQuickGuideProjectScene0 = false;
    [SerializeField]
    private bool disableQuickGuideProjectScene1 = false;

    public bool IsGuideEnabled
    {
        get
        {
            // A missing key reads as 0, so the guide is enabled until the close handler stores 1.
            bool isGVSceneDisable = (PlayerPrefs.GetInt(DISABLE_QUICK_GUIDE) == 1) ? true : false;
            return (isGVSceneDisable) ? false : true;
        }
    }
    
    // Quick Guide Start
    public void ShowGuideView(int index)
    {
        // Steps without a configured target area are skipped silently; the last Configure argument
        // is the final step index, for example 7 for eight entries.
        if(index >= guideTargetAreas.Count)
        {
            return;
        }
            
        dim.gameObject.SetActive(true);
        guideView.gameObject.SetActive(true);
        guideView.Configure(guideDataArr[index], index, guideDataArr.Count() - 1, guideTargetAreas[index].targetUIs);
    }

    public void ShowLastGuide()
    {
        dim.gameObject.SetActive(true);
        guideView.gameObject.SetActive(true);

        int lastIndex = guideDataArr.Count() - 1;

        QuickGuideData data = new QuickGuideData(guideDataArr[lastIndex]);

        data.tailType = BubbleTailType.None;

        // The last step's content is shown at the current step's position with no tail, so it
        // appears where the user closed the guide.
        QuickGuideData tempData = guideDataArr[CurrentIndex];

        data.position = tempData.position;

        guideView.Configure(data, lastIndex, lastIndex, null);
    }


    /// <summary>
    /// Must run before any Show call because dim and guideView are created here; existing instances
    /// are reused and hidden.
    /// </summary>
    public void Init(Transform parent)
    {
        if (!dim)
            dim = Instantiate(dimPrefab, parent);

        dim.SetActive(false);

        if (!guideView)
            guideView = Instantiate(guideViewPrefab, parent).GetComponent<QuickGuideView>();

        guideView.gameObject.SetActive(false);
        Bind();
    }

    public void ShowFirstGuideView()
    {
        ShowGuideView(0);
    }

    private void Bind()
    {
        indexCompleteEvent.AddListener((index) =>
        {
            // Completing step index i shows i + 1; with eight entries, completing 7 makes
            // CurrentIndex 8, which clears the target areas instead.
            CurrentIndex = index + 1;

            if (CurrentIndex == guideDataArr.Count())
            {
                Clear();
                return;
            }
            
            ShowGuideView(CurrentIndex);
        });

        guideView.OnClickLearnMore = () =>
        {
            Application.OpenURL(DOCS_URL);
        };

        guideView.OnClickStart = () =>
        {
            indexCompleteEvent.Invoke(0);
        };

        guideView.CloseGuideAction = () =>
        {
            // The first early close shows the last step and sets CurrentIndex to the array length,
            // so the next close runs the teardown below.
            if(CurrentIndex < guideDataArr.Count() - 1)
            {
                ShowLastGuide();
                CurrentIndex = guideDataArr.Count();
                return;
            }

            guideEndEvent.Invoke();
            Destroy(dim.gameObject);
            Destroy(guideView.gameObject);
            
            indexCompleteEvent.RemoveAllListeners();
            Clear();
            
            CurrentIndex = 0;

            // Persisting 1 makes IsGuideEnabled false on later runs.
            PlayerPrefs.SetInt(DISABLE_QUICK_GUIDE, 1);
            PlayerPrefs.Save();
        };
        
        guideView.DestroyAction = () =>
        {
            indexCompleteEvent.RemoveAllListeners();
        };
    }

    public void ConfigTargetAreas(List<GuideTargetArea> targetAreas)
    {
        string sceneName = SceneManager.GetActiveScene().name;
        
        if (sceneName == PROJECT_LOAD_SCENE)
        {
            this.guideTargetAreas.AddRange(targetAreas);
        }
        else
        {
            // Outside the project load scene the first three slots are null, so targetAreas[0]
            // lines up with guide index 3.
            for (int i = 0; i < 3; i++)
            {
                this.guideTargetAreas.Add(null);
            }
            this.guideTargetAreas.AddRange(targetAreas);
        }
    }

    public void SetDim()
    {
        if (!dim)
            return;

        // The dim is shown only while the guide view reports that it is not interactable.
        dim.SetActive(!guideView.IsInteractable());
    }

    public void Clear()
    {
        guideTargetAreas.Clear();
    }

    private void ResetQuickGuide()
    {
        Clear();
        CurrentIndex = 0;
    }

    public bool IsQuickGuideInteractable()
    {
        return guideView.IsInteractable();
    }
    // Quick Guide End
}
