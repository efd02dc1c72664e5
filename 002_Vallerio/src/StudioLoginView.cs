/*
 * A login view that starts hidden and opens an OpenID Connect login page when shown. On each
 * enable it makes sure the persistent scene has a ServiceManagerRunner. OnLoginSuccess and
 * OnLoginFail invoke their action and then hide the view. Disabling clears both actions, so
 * callers must assign them again for each showing.
 */
using System.Linq;
using i5.Toolkit.Core.ServiceCore;
using i5.Toolkit.Core.Utilities;
using Vallerio.Passport;
using VallerioUtils;
using UnityEngine;

public class StudioLoginView : InSceneUniqueBehaviour
{
    private OpenIDConnectAdapter OpenIdConnectAdapter;

    [SerializeField]
    private LoginMenu loginMenu;

    public System.Action OnLoginSuccessAction;
    public System.Action OnLoginFailAction;

    protected override void Awake()
    {
        base.Awake();

        // Hidden right after base setup; ShowLoginView is the way to display it.
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Both actions run before the view is hidden, so they are called before this clears them.
    /// </summary>
    private void OnDisable()
    {
        this.OnLoginSuccessAction = null;
        this.OnLoginFailAction = null;
    }


    protected override void OnEnable()
    {
        var persistentScene = PersistenceScene.GetPersistentScene();

        // find service manager in persistent scene
        var persistentRootGos = persistentScene.GetRootGameObjects();
        // Counts only root objects of the persistent scene; a runner nested under another object
        // is not counted.
        var persitstentServiceManagerCount = persistentRootGos.Where(e => e.GetComponent<ServiceManagerRunner>() != null).Count();

        // if the count is zero or less than zero, then initialize the service manager
        if (persitstentServiceManagerCount <= 0)
        {
            // The pooled object is named and made persistent before the runner is initialised with
            // the ServiceManager instance.
            var go = ObjectPool<GameObject>.RequestResource(() => new GameObject());
            go.name = "Service Manager Runner";

            PersistenceScene.MarkPersistent(go);
            go.AddComponent<ServiceManagerRunner>().Initialize(ServiceManager.Instance);
        }

    }

    public void ShowLoginView()
    { 
        this.gameObject.SetActive(true);
        this.LogIn();
    }

    public void OnLoginSuccess()
    { 
        this.OnLoginSuccessAction?.Invoke();
        this.gameObject.SetActive(false);
    }

    public void OnLoginFail()
    { 
        OnLoginFailAction?.Invoke();
        this.gameObject.SetActive(false);
    }

    private void LogIn()
    {
        OpenIdConnectAdapter = OpenIDConnectAdapter.Instance;

        var clientType = SampleConfig.Instance.clientType;

        // Standard clients open the page with no PKCE values. Public clients get a PKCE verifier
        // and a challenge derived from it; any other value only logs.
        if (clientType == ClientType.Standard)
        {
            OpenIdConnectAdapter.ShowOIDCProtocolLoginPage();
        }
        else if (clientType == ClientType.Public)
        {
            var pkceManager = PKCEManager.GetInstance();
            var codeVerifier = pkceManager.GetCodeVerifier();
            var codeChallenge = pkceManager.GetCodeChallenge(codeVerifier);

            OpenIdConnectAdapter.ShowOIDCProtocolLoginPage(codeVerifier, codeChallenge);
        }
        else { Debug.Log("Client type is not set!"); }
    }

    /// <summary>
    /// Regaining focus hides the view; with the browser flow, this happens when the user returns to
    /// the app. Hiding also runs OnDisable, which clears both actions.
    /// </summary>
    private void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            this.gameObject.SetActive(false);
        }
    }
}
