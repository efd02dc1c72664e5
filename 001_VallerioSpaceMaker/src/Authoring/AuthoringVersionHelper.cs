/*
 * Parses the fixed version string into four numbers and compares a stored version against it to
 * report which part, if any, has moved up.
 */
using System;

namespace Vallerio.SpaceMaker.Authoring
{
    public class AuthoringVersionHelper
    {
        // 업그레이드 프로세스가 필요없는 소소한 버전업은 pass build version만 바꿔준다 
        public static readonly string version = "0.9.0.0";
        public int MajorVersion { get; private set; }
        public int MinorVersion { get; private set; }
        public int PatchVersion { get; private set; }
        public int BuildVersion { get; private set; }

        public AuthoringVersionHelper()
        {
            SplitVersion();
        }

        /// <summary>
        /// Expects exactly four dot-separated integers in version; a part that is not an integer
        /// makes int.Parse throw.
        /// </summary>
        private void SplitVersion()
        {
            var versions = version.Split('.');

            MajorVersion = int.Parse(versions[0]);
            MinorVersion = int.Parse(versions[1]);
            PatchVersion = int.Parse(versions[2]);
            BuildVersion = int.Parse(versions[3]);
        }

        public VersionState ValidateVersion(string previousVersion)
        {
            var previousVersions = previousVersion.Split('.');
            var majorVersion = int.Parse(previousVersions[0]);
            if (MajorVersion > majorVersion) return VersionState.Major;

            var minorVersion = int.Parse(previousVersions[1]);
            if (MinorVersion > minorVersion) return VersionState.Minor;

            var patchVersion = int.Parse(previousVersions[2]);
            if (PatchVersion > patchVersion) return VersionState.Patch;

            var buildVersion = int.Parse(previousVersions[3]);
            if (BuildVersion > buildVersion) return VersionState.Build;

            return VersionState.None;
        }
    }
}
