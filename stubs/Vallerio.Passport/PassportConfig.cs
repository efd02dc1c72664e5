// Stand-in for the sign-in service SDK: the client configuration and its types.
namespace Vallerio.Passport
{
    public enum ClientType
    {
        Standard,
        Public,
        AR,
    }

    // The app's settings for the sign-in service; an app overrides the values it needs.
    public class PassportConfig
    {
        public virtual ClientType clientType => ClientType.Standard;
        public virtual string Realm => "";
        public virtual string ApplicationId => "";
        public virtual string ApplicationKey => "";
        public virtual string GrantType => "client_credentials";
    }

    // The SDK sample's configuration: a public client, which signs in with PKCE.
    public class SampleConfig : PassportConfig
    {
        private static SampleConfig instance;

        public static SampleConfig Instance => instance ?? (instance = new SampleConfig());

        public override ClientType clientType => ClientType.Public;
    }
}
