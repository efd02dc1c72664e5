// Stand-in for the sign-in service SDK: user and client tokens.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Vallerio.Passport
{
    public enum TokenStatus
    {
        Expired,
        Valid,
        Renewing,
    }

    // A signed-in user's tokens; the access token is a JWT whose claims are kept decoded beside it.
    public class Token
    {
        public string accessToken;
        public string refreshToken;
        public string idToken;
        public DateTime refreshTokenExpiresAt;
        public Dictionary<string, object> idTokenDictionary;
        public Dictionary<string, object> accessTokenDictionary;

        [JsonIgnore]
        public bool IsRefreshTokenExpired => DateTime.UtcNow >= refreshTokenExpiresAt;
    }

    // An application token (client-credentials grant).
    public class ClientToken
    {
        public string access_token;
    }
}
