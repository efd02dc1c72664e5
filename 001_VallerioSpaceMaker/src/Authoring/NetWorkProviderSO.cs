/*
 * Builds base URLs for API categories from serialized settings and environment choices kept in
 * PlayerPrefs, and caches one RetrofitAdapter per caller key. GetBaseURL joins the scheme, an
 * optional alpha prefix and the category's domain. RetrofitAdapter<T> builds an adapter on that
 * URL the first time a key is seen and reuses it afterwards. DestoryRetrofitAdapter destroys the
 * adapter's GameObject and drops the key.
 */
using System;
using System.Collections.Generic;
using Vallerio.Settings;
using Retrofit;
using Retrofit.HttpImpl;
using UnityEngine;

namespace Vallerio.SpaceMaker.Authoring
{
    [CreateAssetMenu(fileName = "NetworkProviderSO", menuName = "MapStudioAuthoring/NetworkProviderSO", order = 2)]
    public class NetworkProviderSO : ScriptableObject
    {
        /// <summary>
        /// Keyed by the hash code the caller passes, not by API category.
        /// </summary>
        private readonly Dictionary<int, RetrofitAdapter> retrofitAdapters = new Dictionary<int, RetrofitAdapter>();

        private const string EnvTypeKey = "EnvType";
        private const string EnvUrlTypeKey = "EnvUrlType";
        private const string EnvLngTypeKey = "EnvLngType";
        public const string AuthHeaderKey = "Authorization" ;
        public const string AuthResourceHeaderKey = "token" ;
        
        /// <summary>
        /// Each read goes to PlayerPrefs, falling back to AWS, LIVE and ko when the key was never
        /// set.
        /// </summary>
        public DomainType DomainType => (DomainType) PlayerPrefs.GetInt(EnvUrlTypeKey, (int) DomainType.AWS);
        public EnvType DomainEnvType => (EnvType) PlayerPrefs.GetInt(EnvTypeKey, (int) EnvType.LIVE);
        public LngType LngType => (LngType) PlayerPrefs.GetInt(EnvLngTypeKey, (int) LngType.ko);
        
        [SerializeField] private SerializableDictionary<APICategory, string> apiCategories;
        private string Http => isSecure ? "https://" : "http://";
        /// <summary>
        /// Only ALPHA adds a prefix; every other environment uses the bare domain.
        /// </summary>
        private string DomainPrefix => DomainEnvType == EnvType.ALPHA ? "alpha-" : "";
        [SerializeField] private bool isSecure;
        [SerializeField] private bool enableLog;
        public bool EnableLog => enableLog;
        
        public string GetBaseURL(APICategory apiCategory)
        {
            // A category missing from the map and one mapped to an empty domain both throw, so
            // every category in use needs a non-empty entry.
            if (!apiCategories.TryGetValue(apiCategory, out var domain))
                throw new Exception("Undefined APICategory.");

            if (string.IsNullOrEmpty(domain))
                throw new Exception("need to provide a domain.");
            
            Debug.Log("Get Base URL : " + Http + DomainPrefix + domain);

            return $"{Http + DomainPrefix + domain}";
        }

        public RetrofitAdapter RetrofitAdapter<T>(APICategory apiCategory, int objectHashCode)
        {
            // A cached key returns its first adapter even if apiCategory differs from the one it
            // was built with; Create<T> is still called and any exception is only logged.
            if (retrofitAdapters.ContainsKey(objectHashCode))
            {
                var retrofitAdapter = retrofitAdapters[objectHashCode];
                try
                {
                    retrofitAdapter.Create<T>();
                }
                catch (Exception e)
                {
                    Debug.Log(e);
                }

                return retrofitAdapter;
            }

            var httpClientImpl = new HttpClientImpl();
            httpClientImpl.EnableDebug = enableLog; 
            var newRetrofitAdapter = new RetrofitAdapter.Builder()
                .SetEndpoint(GetBaseURL(apiCategory))
                .EnableLog(enableLog)
                .SetClient(httpClientImpl)
                .Build();
            // Cached before Create<T> runs, so a failing Create still leaves the adapter
            // registered and returned.
            retrofitAdapters.Add(objectHashCode, newRetrofitAdapter);
            
            try
            {
                newRetrofitAdapter.Create<T>();
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }

            return newRetrofitAdapter;
        }

        public void DestoryRetrofitAdapter(int objectHashCode)
        {
            if (retrofitAdapters.ContainsKey(objectHashCode))
            {
                var retrofitAdapter = retrofitAdapters[objectHashCode];
                if (retrofitAdapter != null)
                    Destroy(retrofitAdapter.gameObject);

                retrofitAdapters.Remove(objectHashCode);
            }
        }
    }
}
