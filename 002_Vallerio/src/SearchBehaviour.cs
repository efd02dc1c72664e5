/*
 * Filters the explorer by name. Init points it at the searchable root and hooks the input field
 * events. Typing marks matching ISearchable items as found, and an empty query ends the search.
 * The search icon hides while the field is active.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class SearchBehaviour : InjectorBehaviour
{
    [SerializeField]
    private TMP_InputField inputField;

    [SerializeField]
    private Image icon;

    [SerializeField]
    private EventSystem eventSystem;
    
    [SerializeField]
    private Transform searchablesParent;

    /// <summary>
    /// Each access re-queries the children, including inactive ones, so the results reflect the
    /// current hierarchy.
    /// </summary>
    private List<ISearchable> Searchables => searchablesParent.GetComponentsInChildren<ISearchable>(true).ToList();

    public void Init(Transform searchableParent)
    {
        this.searchablesParent = searchableParent;

        inputField.onValueChanged.AddListener(Search);
        inputField.onValueChanged.AddListener(ActivateSearchBar);
        inputField.onEndEdit.AddListener(DeactivateSearchBar);
        inputField.onEndEdit.AddListener(DeselectSearchBar);
        inputField.onSelect.AddListener(ActivateSearchBar);
        inputField.onDeselect.AddListener(DeactivateSearchBar);
    }

    private void Search(string searchWord)
    {
        if (string.IsNullOrEmpty(searchWord))
        {
            StopSearching();

            return;
        }

        // The match is a case-insensitive substring, so "box" matches "BigBox_1".
        var target = Searchables.FindAll(s => s.GetName().ToLower().Contains(searchWord.ToLower()));
        // All items are reset to not found before the matches are set, so results from the
        // previous query are cleared.
        Searchables.ForEach(s => s.Found(false));
        target.ForEach(s => s.Found(true));
    }

    public void InvokeSearch()
    {   
        Search(inputField.text);
    }

    private void StopSearching()
    {
        Searchables.ForEach(s => s.StopSearching());
    }

    private void DeselectSearchBar(string text)
    {
        // SetSelectedGameObject is skipped while the EventSystem is already changing selection,
        // which avoids a nested selection call.
        if(!eventSystem.alreadySelecting)
        {
            eventSystem.SetSelectedGameObject(null);
        }
    }

    public void ActivateSearchBar(string text)
    {
        icon.gameObject.SetActive(false);
    }

    public void DeactivateSearchBar(string text)
    {
        icon.gameObject.SetActive(true);
    }

    /// <summary>
    ///   UI 초기화 시 검색 영역 UI 초기화 용도로 사용.
    /// </summary>
    public void ResetSearchBar()
    {
        // Clearing the text fires onValueChanged, which ends the search and hides the icon. The
        // next line then shows the icon again, so this order matters.
        inputField.text = string.Empty;
        icon.gameObject.SetActive(true);
    }

    private void OnDisable()
    {
        ResetSearchBar();
    }
}
