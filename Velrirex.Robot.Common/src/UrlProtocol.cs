/*
 * Defines the custom URL scheme the robot answers to, and a pattern that recognizes
 * package-execute paths.
 */
using System.Text.RegularExpressions;

namespace Velrirex.Robot.Common
{
    /// <summary>
    /// 协议相关
    /// </summary>
    public class UrlProtocol
    {
        public const string Scheme = "encoorobot";
        /// <summary>
        /// 默认协议 velrirexRobot://
        /// </summary>
        public static readonly string Protocol = $"{Scheme}://";

        #region Protocol Paths
        /// <summary>
        /// PackageExecute is an instance field, so a Paths object has to be created to use it. The
        /// pattern is not anchored and "." also matches "/", so a string such as
        /// "x/packages/a/b/1.0/execute" matches as well.
        /// </summary>
        public class Paths
        {
            /// <summary>
            /// 调用触发执行 packages/{packageId}/{version}/execute
            /// </summary>
            public readonly Regex PackageExecute = new Regex(@"packages/(.)+/(.)+/execute");
        }
        #endregion
    }
}
