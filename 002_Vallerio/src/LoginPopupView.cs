/*
 * PopupView variant that also sets a login description text.
 */
using TMPro;
using UnityEngine;

public class LoginPopupView : PopupView
{
    [SerializeField]
    private TextMeshProUGUI loginText;
    
    public void ConfigDescText(string text)
    {
        loginText.text = text;
    }
}
