// Stand-in for the sign-in service SDK: the token repository (user token saved in PlayerPrefs, client-credentials app token).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using UniRx;
using UnityEngine;

namespace Vallerio.Passport
{
    public class TokenRepo
    {
        private static TokenRepo instance;
        private PassportConfig config;
        private Token token;
        private ClientToken clientToken;

        public static TokenRepo Instance => instance ?? (instance = new TokenRepo());

        public ReactiveProperty<TokenStatus> tokenStatus { get; } = new ReactiveProperty<TokenStatus>(TokenStatus.Expired);

        // Setting the configuration loads the user token saved for it, so a sign-in survives restarts.
        public PassportConfig passportConfig
        {
            get => config;
            set
            {
                config = value;
                var saved = PlayerPrefs.GetString(SavedTokenKey, "");
                token = saved == "" ? null : JsonConvert.DeserializeObject<Token>(saved);
                tokenStatus.Value = token != null ? TokenStatus.Valid : TokenStatus.Expired;
            }
        }

        private string SavedTokenKey => config == null ? "PassportToken" : "PassportToken." + config.Realm + "." + config.ApplicationKey;

        // The signed-in user's token, or null.
        public Token GetToken() => token;

        public bool IsRefreshTokenExpired() => token == null || token.IsRefreshTokenExpired;

        // Hands back the app token issued so far (null before the first one), a frame later.
        public IEnumerator GetClientTokenCoroutine(Action<ClientToken> onResult)
        {
            yield return null;
            onResult(clientToken);
        }

        // The token endpoint's client-credentials grant: the app's id and key must be given.
        public async UniTask GetPassportClientToken(string applicationId, string applicationKey, string grantType,
            Action<long, ClientToken> onSuccess, Action<long, Exception> onError)
        {
            await UniTask.Yield();
            if (grantType != "client_credentials")
            {
                onError(400, new Exception("unsupported_grant_type: " + grantType));
                return;
            }
            if (string.IsNullOrEmpty(applicationId) || string.IsNullOrEmpty(applicationKey))
            {
                onError(401, new Exception("invalid_client: the application id and key are required"));
                return;
            }
            clientToken = new ClientToken
            {
                access_token = Jwt(new Dictionary<string, object> { { "sub", "service-account-" + applicationId }, { "azp", applicationId }, { "exp", Now + 3600 } })
            };
            onSuccess(200, clientToken);
        }

        public void PassportLogout(Action onSuccess, Action<string> onError)
        {
            if (token == null)
            {
                onError?.Invoke("no signed-in user");
                return;
            }
            token = null;
            ClearSavedToken();
            onSuccess?.Invoke();
        }

        public void ClearSavedToken()
        {
            PlayerPrefs.DeleteKey(SavedTokenKey);
            PlayerPrefs.Save();
        }

        // The end of a browser login (OpenIDConnectAdapter): the user's tokens are kept and saved.
        internal void SignIn(string user)
        {
            var sub = new Guid(MD5.HashData(Encoding.UTF8.GetBytes(user))).ToString();
            var claims = new Dictionary<string, object>
            {
                { "sub", sub }, { "name", user }, { "preferred_username", user }, { "iat", Now }, { "exp", Now + 3600 }
            };
            token = new Token
            {
                accessToken = Jwt(claims),
                idToken = Jwt(claims),
                refreshToken = PKCEManager.Base64Url(RandomNumberGenerator.GetBytes(32)),
                refreshTokenExpiresAt = DateTime.UtcNow.AddDays(30),
                accessTokenDictionary = claims,
                idTokenDictionary = new Dictionary<string, object>(claims),
            };
            PlayerPrefs.SetString(SavedTokenKey, JsonConvert.SerializeObject(token));
            PlayerPrefs.Save();
            tokenStatus.Value = TokenStatus.Valid;
        }

        private static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        // An unsigned JWT (header.payload.) carrying the claims.
        private static string Jwt(Dictionary<string, object> claims)
        {
            string Part(object o) => PKCEManager.Base64Url(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(o)));
            return Part(new { alg = "none", typ = "JWT" }) + "." + Part(claims) + ".";
        }
    }
}
