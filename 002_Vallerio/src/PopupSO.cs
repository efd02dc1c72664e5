/*
 * Asset that creates the configured error popup under a given parent and exposes an application
 * quit action.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "PopupSO", menuName = "ScriptableObjects/PopupSO", order = 1)]
public class PopupSO : ScriptableObject
{
    [Header("Error PopUp 1")]
    [SerializeField] GameObject errorPopupPrefab;
    [SerializeField] string     errorPopupMessage;
    
    public void ShowErrorPopup(Transform canvas, bool hasCancelButton, Action OnConfirm = default, Action OnCancel = default)
    {
        // The prefab must carry an ErrorPopup component; the stored message becomes its
        // description.
        Instantiate(errorPopupPrefab, canvas).GetComponent<ErrorPopup>().Config(errorPopupMessage, hasCancelButton, OnConfirm, OnCancel);
    }
    
    public void Quit()
    {
        Application.Quit();
    }
}
