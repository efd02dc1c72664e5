/*
 * Tooltip button that opens a floor list and reports the chosen floor. Awake wires the Buttons
 * under floorListGO to post a 1-based floor index and hide the list and floor text. ConfigureList
 * adds one cloned button per Spot, labelled with spotName.ko, which only hides the list. A click
 * on this button opens the list and posts currentState through OnChangePlayState.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UniRx;
using VallerioUtils;
using VallerioXR.Place;

public class FloorSelectionButton : TooltipButton
{
    [SerializeField]
    private PlayStateItem state;
    [SerializeField]
    private GameObject floorListGO;
    [SerializeField]
    private GameObject floorButton;
    [SerializeField]
    private TextMeshProUGUI floorNumText;

    private List<Spot> spots = new List<Spot>();
    private List<GameObject> spotButtons = new List<GameObject>();

    public Event<PlayStateItem> OnChangePlayState = new Event<PlayStateItem>();
    public Event<int> OnChangeFloor = new Event<int>();

    private int selectedFloorIndex;

    [SerializeField]
    private PlayStateItem currentState;

    internal override void Awake()
    {
        base.Awake();
        currentState = state;

        // Only buttons that exist and are active at Awake get a floor listener; clones added later
        // by ConfigureList do not.
        Button[] buttons = floorListGO.transform.GetComponentsInChildren<Button>();
        for (var i = 0; i < buttons.Length; i++)
        {
            // Copied into a local on each pass so every closure keeps its own number: the first
            // child button posts 1, the third posts 3.
            var floorIndex = i + 1;
            buttons[i].onClick.AddListener(() => {
                OnChangeFloor.Post(floorIndex);
                floorListGO.SetActive(false);
                floorNumText.gameObject.SetActive(false);
            });
        }

        Config(this.state.tooltip, this.state.icon);
    }

    public void ConfigureList(List<Spot> spots)
    {
        this.spots = spots;
        for (var i = 0; i < spots.Count; i++)
        {
            var button = Instantiate(floorButton, floorListGO.transform);
            button.GetComponentInChildren<TMP_Text>(true).text = spots[i].spotName.ko;
            button.gameObject.SetActive(true);
            spotButtons.Add(button);
            button.GetComponent<Button>().onClick.AddListener(() => {
                floorListGO.SetActive(false);
            });
        }
    }

    internal override void OnButtonClick()
    {
        ShowList();
        // currentState is set from state in Awake and nothing here changes it, so the same
        // tooltip, icon and item are used on every click.
        Config(currentState.tooltip, currentState.icon);

        OnChangePlayState.Post(currentState);
    }

    /// <summary>
    /// 선택층 리스트를 오픈합니다.
    /// </summary>
    private void ShowList()
    {
        floorListGO.SetActive(true);
    }

    public void DataConfigure(List<Spot> spots)
    {
        // Stores the list without creating any buttons, unlike ConfigureList.
        this.spots = spots;
    }
}
