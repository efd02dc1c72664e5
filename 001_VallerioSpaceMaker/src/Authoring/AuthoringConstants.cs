/*
 * Holds the layer names and their XML file names used by authoring, plus a lookup that turns the
 * running platform into a build target name.
 */
using UnityEngine;

namespace Vallerio.SpaceMaker.Authoring
{
    public class AuthoringConstants
    {
        public static readonly string SpaceLayer = "SpaceLayer";
        public static readonly string SpaceLayerXML = "SpaceLayer.xml";
        
        public static readonly string PlacedAssetLayer = "PlacedAssetLayer";
        public static readonly string PlacedAssetLayerXML = "PlacedAssetLayer.xml";
        
        public static readonly string AutoPlayLayer = "AutoPlayLayer";
        public static readonly string AutoPlayLayerXML = "AutoPlayLayer.xml";

        /// <summary>
        /// 현재 플랫폼에 대한 TargetName을 반환
        /// </summary>
        public static string GetPlatformName()
        {
            // Editor and player on the same OS map to one name, e.g. both Windows cases give
            // "StandaloneWindows64"; any platform not listed here, such as Linux, falls to the
            // default and returns null, so callers must allow for null.
            switch (Application.platform)
            {
                case RuntimePlatform.WindowsEditor:
                case RuntimePlatform.WindowsPlayer:
                    return "StandaloneWindows64";

                case RuntimePlatform.OSXEditor:
                case RuntimePlatform.OSXPlayer:
                    return "StandaloneOSX";

                case RuntimePlatform.Android:
                    return "Android";

                case RuntimePlatform.IPhonePlayer:
                    return "iOS";

                case RuntimePlatform.WebGLPlayer:
                    return "WebGL";

                default:
                    return null;
            }
        }

    }
}
