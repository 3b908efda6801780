/*
 * The result of a version check: whether a newer version exists, its version string and release
 * notes.
 */
namespace BraleVex.DataContract.Robot
{
    public class CheckVersionDto
    {
        public bool HasNewVersion { get; set; }

        public string NewVersion { get; set; }

        public string ReleaseNote { get; set; }

        public string OtherInfo { get; set; }
    }
}
