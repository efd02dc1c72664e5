/*
 * Toggles between login and logout from a single button and restyles the button to match the token
 * manager's login state. On click, a logged-in user is logged out and a logged-out user triggers
 * LoginViewAction. A subscription to UserLoginProperty sets the label, colors and border for each
 * state. Both hooks are created in OnEnable and torn down in OnDisable, so re-enabling does not
 * stack them.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UniRx;

public class LoginButton : MonoBehaviour
{
    [SerializeField] private StudioTokenManager tokenManager;

    [SerializeField] private TMP_Text buttonText;
    [SerializeField] private Image buttonImg;
    [SerializeField] private Image borderImg;
    [SerializeField] private Button button;

    public UnityEngine.Events.UnityAction LoginViewAction;

    private System.IDisposable disposable;

    private void OnEnable()
    {
        button.onClick.AddListener(() =>
        {
            // Reads the current state at click time; any state other than Login or Logout does
            // nothing.
            switch (tokenManager.UserLoginProperty.Value)
            {
                case UserLoginState.Login:
                    tokenManager.Logout();
                    break;

                case UserLoginState.Logout:
                    LoginViewAction?.Invoke();
                    break;
            }
        });

        disposable = tokenManager.UserLoginProperty.Subscribe(value =>
        {
            switch (value)
            {
                case UserLoginState.Login:
                    buttonText.text = "Logout";
                    buttonImg.color = ColorsSO.Object.CS_Gray900;
                    buttonText.color = ColorsSO.Object.CS_Gray10;
                    borderImg.gameObject.SetActive(true);
                    break;

                case UserLoginState.Logout:
                    buttonText.text = "Login";
                    buttonImg.color = ColorsSO.Object.CS_Primary;
                    buttonText.color = ColorsSO.Object.CS_White;
                    borderImg.gameObject.SetActive(false);
                    break;
            }
        });
    }

    private void OnDisable()
    {
        button.onClick.RemoveAllListeners();

        if (disposable != null)
            disposable.Dispose();
    }
}
