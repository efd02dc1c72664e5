using System;
using Cysharp.Threading.Tasks;
using VallerioUtils;
using Vallerio.Passport;
using Vallerio.SpaceMaker.Authoring;
using Vallerio.Settings;
using VallerioXR.Place;
using UniRx;
using UnityEngine;

/// <summary>
/// StandAlone 빌드와 Editor 실행간에서의 Networks 환경변수와 SDK 상태를 설정하는 클래스
/// </summary>
[CreateAssetMenu(fileName = "StudioTokenManager", menuName = "ScriptableObjects/StudioTokenManager", order = 1)]
public class StudioTokenManager : ScriptableObject
{
    /// <summary>
    /// The network provider asset; its DomainEnvType is passed to every SDK mode switch below.
    /// </summary>
    [SerializeField]
    private NetworkProviderSO networkProviderSO;
    /// <summary>
    /// SDK Mode 값을 저장할 SavedPlayerprefs Key
    /// </summary>
    public const string SDKModeKey = "MakerTokenmanagerSDKMode";
    /// <summary>
    /// SDK SpaceStep 값을 저장할 SavedPlayerprefs Key
    /// </summary>
    public const string SDKStepKey = "MakerTokenmanagerSDKStep";
    private TokenRepo passportTokenRepo => TokenRepo.Instance;
    
    /// <summary>
    /// 혹시 해당 TokenRepository를 만진 사람이 있다면 쓸 Prop입니다.
    /// UserToken을 리턴함은 보장 못함 (UnAuthorize할 경우는 빈 Token 혹은 무효 토큰을 출력할 것)
    /// </summary>
    public Token GetUserToken => passportTokenRepo.GetToken();
    /// <summary>
    /// Rest API 요청 시 필요한 Bearer 포맷의 UserToken 
    /// </summary>
    public string BearerAccessUserToken => GetUserToken != null ? "Bearer " + GetUserToken.accessToken : "";
    /// <summary>
    /// UserToken의 정상여부
    /// </summary>
    public bool hasUserToken => GetUserToken != null;

    /// <summary>
    /// isUserLoggedIn을 UserLoginProperty.Value로 대체하여 UserLoginState 바인딩
    /// </summary>
    public bool isUserLoggedIn => UserLoginProperty.Value == UserLoginState.Login;
    
    [HideInInspector]
    public ReactiveProperty<UserLoginState> UserLoginProperty { get; private set; } = new ReactiveProperty<UserLoginState>(UserLoginState.Logout);

    private VersionController SDKvc => VersionController.Instance;
    
    /// <summary>
    /// idTokenDictionary에서 name 리턴
    /// </summary>
    public string GetUserName => GetUserToken.idTokenDictionary?.GetTypedValue<string>("name");
    /// <summary>
    /// idTokenDictionary에서 preferred_username 리턴
    /// </summary>
    public string GetPreferredUserName => GetUserToken.idTokenDictionary?.GetTypedValue<string>("preferred_username");
    /// <summary>
    /// idTokenDictionary에서 sub 리턴
    /// </summary>
    public string GetUserID => GetUserToken.accessTokenDictionary.GetTypedValue<string>("sub");


    /// <summary>
    /// SDK에서 쓰는 StandAlone Build의 커맨드라인 값들을 일일히 읽어들낼 수 있지만 PlayerPrefs의 편의성을 감안하여 적재함.
    /// set it up before any actions from the SpaceMaker SDK modes.
    /// PlayerPrefs 에 저장된 값을 바탕으로 실행하므로 EDITOR에서 실행이 안된다. 
    /// StandAloneBuilder 에서 실행될 때 자동 초기화 되는 점을 감안할 것.
    /// </summary>
    public void SetSDKMode(VersionController.Mode mode, SpaceStep spaceStep)
    {
        // Both values are saved before switching, so a later SetConfiguration call restores this
        // exact mode and step.
        PlayerPrefs.SetInt(SDKModeKey, (int)mode);
        PlayerPrefs.SetInt(SDKStepKey, (int)spaceStep);
        SDKvc.SwitchMode(mode, spaceStep, networkProviderSO.DomainEnvType);
    }

    /// <summary>
    /// 이 계정이 어떤 네트워크와 도메인을 보는지 셋업(Passport, MapServer, MyMapServer, Renderer)
    /// </summary>
    public void Set(EnvType envtype, DomainType domaintype)
    {
        // Changing environment or domain runs ClearSavedToken as its callback, so the user must
        // sign in again.
        EnvAdmin.Instance.SetConfiguration(envtype, domaintype, LngType.Con, () => { ClearSavedToken(); });
    }

    /// <summary>
    /// 로그인과 Setting 코드가 분리되어있는데 이미 되어있는 상태에서만 해야 할듯.
    /// </summary>
    public void SetConfiguration()
    {

        // When nothing has been saved yet, the mode defaults to VPS and the step defaults to
        // Connect.
        VersionController.Mode mode = (VersionController.Mode)PlayerPrefs.GetInt(SDKModeKey, (int)VersionController.Mode.VPS);
        SpaceStep spaceStep = (SpaceStep)PlayerPrefs.GetInt(SDKStepKey, (int)SpaceStep.Connect);
        SDKvc.SwitchMode(mode, spaceStep, networkProviderSO.DomainEnvType);

        Debug.Log($"<color=#ddff00>" + $"SDK = "
          + $"MODE : {VersionController.Instance.CurrentMode}, "
          + $"STEP : {VersionController.Instance.CurrentSpaceStep}, "
          + $" //  Network = "
          + $"EnvType : {networkProviderSO.DomainEnvType}, "
          + $"DomainType : {networkProviderSO.DomainType}, "
          + "</color>");
    }

    /// <summary>
    /// (NodeAdapter) 서버 연결을 위한 REST API 요청 시 사용할 ClinetToken 헤더의 BearerAccessAppToken
    /// </summary>
    public async UniTask<string> BearerAccessAppToken() => await GetAppToken() is var token && token == null ? "" : "Bearer " + token.access_token;

    /// <summary>
    /// Resolves with the cached client token when it has an access token, and otherwise asks
    /// Passport for a new one using the configured application id, key and grant type.
    /// </summary>
    public async UniTask<ClientToken> GetAppToken() 
    {
        // The repository reports through callbacks, so this completion source turns the result
        // into an awaitable task.
        var completionSoruce = new UniTaskCompletionSource<ClientToken>();
        passportTokenRepo.GetClientTokenCoroutine(async clientToken =>
        {
            // A null token and an empty access token are handled the same way: both request a
            // fresh token.
            if (string.IsNullOrEmpty(clientToken?.access_token))
            {
                var applicationId = passportTokenRepo.passportConfig.ApplicationId;
                var applicationKey = passportTokenRepo.passportConfig.ApplicationKey;
                var grantType = passportTokenRepo.passportConfig.GrantType;
                await passportTokenRepo.GetPassportClientToken(applicationId, applicationKey, grantType, (state, appToken) =>
                {
                    Debug.Log("<color=#00FF22>New GetClientToken</color>");
                    completionSoruce.TrySetResult(appToken);
                }, (errorCode, exception) =>
                {
                    // On failure the awaiting caller gets the exception, so BearerAccessAppToken
                    // throws rather than returning an empty string.
                    completionSoruce.TrySetException(exception);
                    Debug.LogError($"GetClientToken Error => code : {errorCode}, {exception} ");
                });
            }
            else
            {
                completionSoruce.TrySetResult(clientToken);
            }
        }).ToUniTask().Forget();
        var result = await completionSoruce.Task;
        Debug.Log("<color=#00FF22>GetClientTokenCoroutine</color>");

        return result;
    }

    /// <summary>
    /// Passport(StudioConfig.cs) 설정과 로그인 상태에 따른 이벤트 구독핸들러 설정 (Init에 주로 쓰인다)
    /// </summary>
    public void SetStudioConfig(GameObject sourceGameObjct)
    {
        // Must run before any token request, because GetAppToken reads the application credentials
        // from this config.
        passportTokenRepo.passportConfig = StudioConfig.Instance;
      
        // Set PassPort Token Subscribe Event
        passportTokenRepo.tokenStatus
            .AsObservable()
            .Subscribe(state =>
            {
                switch (state)
                {
                    case TokenStatus.Expired:
                        Debug.Log("<color=#00FF22>========> UserToken Expired</color>");

                        UserLoginProperty.Value = UserLoginState.Logout;
                        break;

                    case TokenStatus.Valid:
                        // A valid access token with an expired refresh token still counts as
                        // signed out, so it is logged out instead of marked as Login.
                        if (passportTokenRepo.IsRefreshTokenExpired())
                        {
                            Logout();
                            break;
                        }
                        
                        Debug.Log("<color=#00FF22>========> UserToken Validate</color>");

                        UserLoginProperty.Value = UserLoginState.Login;

                        break;

                    // While the token is renewing, the state reads Logout, so isUserLoggedIn is
                    // false until Valid arrives.
                    case TokenStatus.Renewing:
                        Debug.Log("<color=#00FF22>========> UserToken Renewing</color>");

                        UserLoginProperty.Value = UserLoginState.Logout;

                        break;

                    default:
                        break;
                }
            }).AddTo(sourceGameObjct);
    }

    /// <summary>
    /// (패스포트) 해당 툴로그인 되어있던 Token 삭제를 위한 로그아웃 과정.
    /// </summary>
    public void Logout()
    {
        passportTokenRepo.PassportLogout(() =>
        {
            Debug.Log($"<color=#00FF22>========> PassportLogout Success => {passportTokenRepo.tokenStatus.Value}</color>");
            // The status is forced to Expired after logout, and the subscriber above then also
            // reports Logout.
            passportTokenRepo.tokenStatus.Value = TokenStatus.Expired;
            UserLoginProperty.Value = UserLoginState.Logout;
        }, error => { Debug.LogError($"<color=#00FF22>========> PassportLogout Error => {error}</color>"); });
    }
    
    /// <summary>
    /// (패스포트) ApplicationKey, 환경변수(Con, Dev, Prd), 도메인 조합으로 기 저장되어있는 로그인 정보를 삭제합니다
    /// </summary>
    public void ClearSavedToken()
    {
        passportTokenRepo.ClearSavedToken();
    }
}
