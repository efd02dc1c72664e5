/*
 * Supplies the studio's Passport client settings, choosing the application id and key by the
 * environment stored in PlayerPrefs, and exposes one lazily created shared instance.
 */
using Vallerio.Settings;
using UnityEngine;

namespace Vallerio.Passport
{
    public class StudioConfig : PassportConfig
    {
        private static StudioConfig instance;
        public override ClientType clientType => ClientType.AR;

        public override string Realm => "vallerio";

        /// <summary>
        /// DEV has its own id, DEBUG and QA share one, and any other environment gets an empty
        /// string; ApplicationKey follows the same mapping.
        /// </summary>
        public override string ApplicationId => EnvType switch
        {
            EnvType.DEV => "YOUR_DEV_APPLICATION_ID",
            EnvType.DEBUG or EnvType.QA => "YOUR_QA_APPLICATION_ID",
            _ => ""
        };

        public override string ApplicationKey => EnvType switch
        {
            EnvType.DEV => "YOUR_DEV_APPLICATION_KEY",
            EnvType.DEBUG or EnvType.QA => "YOUR_QA_APPLICATION_KEY",
            _ => ""
        };

        /// <summary>
        /// Names the OAuth 2.0 client-credentials grant.
        /// </summary>
        public override string GrantType => "client_credentials";

        /// <summary>
        /// Read from PlayerPrefs on every access, so a change to the stored value takes effect at
        /// once. With no key stored, GetInt gives 0, which selects the enum member with value 0.
        /// </summary>
        private EnvType EnvType => (EnvType)PlayerPrefs.GetInt("EnvType");

        /// <summary>
        /// Created on first access and reused after that.
        /// </summary>
        public static StudioConfig Instance
        {
            get
            {
                if (instance is null)
                {
                    instance = new StudioConfig();
                }

                return instance;
            }
        }
    }
}
