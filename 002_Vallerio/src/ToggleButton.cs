/*
 * Button that flips an on/off state held in a BehaviorSubject and recolors itself for each new
 * value.
 */
using System;
using Vallerio.SpaceMaker.Authoring;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class ToggleButton : MonoBehaviour
{
    [SerializeField] private Button  button;
    [SerializeField] private bool    isOn;
    [SerializeField] private Image   icon;
    [SerializeField] private Color   normalColor;
    [SerializeField] private Color   highlightedColor;
    [SerializeField] private Color   selectedColor;
    
    public BehaviorSubject<bool> IsOn { get; set;}

    private void Awake()
    {
        button.onClick.AddListener(() =>
        {
            // Pushes the opposite of the last value; the subscription below writes it back to
            // isOn, so repeated clicks alternate.
            IsOn.OnNext(!isOn);
        });

        // The Inspector value of isOn is the starting state.
        IsOn = new BehaviorSubject<bool>(isOn);
        
        // BehaviorSubject sends its current value on subscribe, so the colors are also applied
        // once at startup.
        IsOn.Subscribe((isActiveButton) =>
        {
            isOn = isActiveButton;
            var colors = button.colors;
            colors.highlightedColor = highlightedColor;
            colors.pressedColor = isOn ? selectedColor : normalColor;
            colors.selectedColor = isOn ? selectedColor : normalColor;
            colors.normalColor = isOn ? selectedColor : normalColor;
            button.colors = colors;
            // The icon is white when on and gray when off.
            icon.color = isOn ? ColorsSO.Object.CS_White : ColorsSO.Object.CS_Gray50;
        });
    }
    
    private void OnDestroy()
    {
        button.onClick.RemoveAllListeners();
    }
}
