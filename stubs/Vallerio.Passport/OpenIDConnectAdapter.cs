// Stand-in for the sign-in service SDK: the OIDC browser login and the LoginMenu that reports its end.
using System;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.Events;

namespace Vallerio.Passport
{
    public class OpenIDConnectAdapter
    {
        private const string Authority = "https://signin.example";
        private const string RedirectUri = "http://localhost/login-callback";
        private static OpenIDConnectAdapter instance;
        private string codeVerifier;
        private string codeChallenge;

        public static OpenIDConnectAdapter Instance => instance ?? (instance = new OpenIDConnectAdapter());

        public event Action LoginCompleted;
        public event Action<string> LoginFailed;

        // The login page opened in the browser and not yet answered, or null.
        public string LoginPageUrl { get; private set; }

        public void ShowOIDCProtocolLoginPage() => Show(null, null);

        public void ShowOIDCProtocolLoginPage(string codeVerifier, string codeChallenge) => Show(codeVerifier, codeChallenge);

        // Host side: the user signs in as `user` on the open login page (the browser's redirect back to the app).
        public static void CompleteLogin(string user) => Instance.Complete(user);

        // Host side: the login page answers with an error (e.g. the user cancelled).
        public static void FailLogin(string error) => Instance.Fail(error);

        private void Show(string verifier, string challenge)
        {
            var config = TokenRepo.Instance.passportConfig ?? SampleConfig.Instance;
            codeVerifier = verifier;
            codeChallenge = challenge;
            LoginPageUrl = Authority + "/realms/" + Uri.EscapeDataString(config.Realm) + "/protocol/openid-connect/auth"
                + "?response_type=code&scope=openid&client_id=" + Uri.EscapeDataString(config.ApplicationId)
                + "&redirect_uri=" + Uri.EscapeDataString(RedirectUri)
                + "&state=" + PKCEManager.Base64Url(RandomNumberGenerator.GetBytes(16))
                + (challenge != null ? "&code_challenge=" + challenge + "&code_challenge_method=S256" : "");
            Application.OpenURL(LoginPageUrl);
        }

        private void Complete(string user)
        {
            if (LoginPageUrl == null)
                throw new InvalidOperationException("No login page is open.");
            LoginPageUrl = null;
            // The code exchange checks the verifier against the challenge the page was opened with.
            if (codeChallenge != null && PKCEManager.GetInstance().GetCodeChallenge(codeVerifier) != codeChallenge)
            {
                LoginFailed?.Invoke("invalid_grant: PKCE verification failed");
                return;
            }
            TokenRepo.Instance.SignIn(user);
            LoginCompleted?.Invoke();
        }

        private void Fail(string error)
        {
            if (LoginPageUrl == null)
                throw new InvalidOperationException("No login page is open.");
            LoginPageUrl = null;
            LoginFailed?.Invoke(error);
        }
    }

    // The SDK sample's login menu: while enabled it turns the adapter's login result into its events (wired in the scene).
    public class LoginMenu : MonoBehaviour
    {
        public UnityEvent onLoginSuccess = new UnityEvent();
        public UnityEvent onLoginFail = new UnityEvent();

        private void OnEnable()
        {
            OpenIDConnectAdapter.Instance.LoginCompleted += Succeeded;
            OpenIDConnectAdapter.Instance.LoginFailed += Failed;
        }

        private void OnDisable()
        {
            OpenIDConnectAdapter.Instance.LoginCompleted -= Succeeded;
            OpenIDConnectAdapter.Instance.LoginFailed -= Failed;
        }

        private void Succeeded() => onLoginSuccess.Invoke();

        private void Failed(string error)
        {
            Debug.LogWarning("Login failed: " + error);
            onLoginFail.Invoke();
        }
    }
}
