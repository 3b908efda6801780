/*
 * Describes an available upgrade: the new version, a release note and other information.
 */
namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    public class UpgradeDto
    {
        public string NewVersion { get; set; }

        public string ReleaseNote { get; set; }

        public string OtherInfo { get; set; }
    }
}
