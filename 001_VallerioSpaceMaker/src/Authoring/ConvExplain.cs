/*
 * Marker components that steer export: ExportHelper turns an object into an asset node built from
 * the helper and silences UrlAction clicks, ExportIgnore makes the exporter skip the object and
 * its subtree, and ExportRoot holds a version code.
 */
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.Serialization;

namespace Vallerio.SpaceMaker.Authoring
{
    public class ExportHelper : MonoBehaviour
    {
        [SerializeField]
        private AssetType assetType;

        public AssetType AssetType => assetType;

        public void SetAssetType(AssetType type)
        {
            assetType = type;
        }
    }
    
    public class ExportIgnore : MonoBehaviour
    {
        [SerializeField]
        internal bool excludeComponents = true;

        [SerializeField]
        internal bool excludeChilds = true;
    }

    public class ExportRoot : MonoBehaviour
    {
        [SerializeField]
        private int versionCode = 0;
    }
}
