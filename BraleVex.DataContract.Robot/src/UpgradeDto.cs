/*
 * Upgrade check result: whether a newer version exists, its version string, a release note and
 * extra info.
 */
using System;

namespace BraleVex.DataContract.Robot
{
    public class UpgradeDto
    {
        public bool HasNewVersion { get; set; }

        public String NewVersion { get; set; }

        public String ReleaseNote { get; set; }

        public String OtherInfo { get; set; }
    }
}
