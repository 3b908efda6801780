/*
 * Holds the console versions the robot targets: the community version is fixed at V4, and the
 * enterprise version starts equal to it but can be reassigned at run time.
 */
namespace Velrirex.Robot.Common
{
    public class ConsoleVersionHelper
    {
        /// <summary>
        /// Robot当前CommunityConsole最后一版
        /// </summary>
        public static ConsoleVersion CommunityVersion { get { return ConsoleVersion.V4; } }

        /// <summary>
        /// Robot当前EnterpriseConsole最后一版
        /// </summary>
        public static ConsoleVersion EnterpriseVersion { get; set; } = CommunityVersion;
    }
}
