/*
 * Passes clicks on a single done button to OnClickDoneButton, which is read at click time so it
 * can be assigned after Start.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SetStartPointView : MonoBehaviour
{
    [SerializeField] Button doneButton;
    public Action OnClickDoneButton;

    void Start()
    {
        doneButton.onClick.AddListener(() =>
        {
            OnClickDoneButton?.Invoke();
        });
    }
}
