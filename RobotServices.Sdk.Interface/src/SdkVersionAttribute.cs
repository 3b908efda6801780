using System;

namespace RobotServices.Sdk.Interface
{
    /// <summary>
    /// Marks a robot-side member with the SDK version that introduced it; the version is kept as an
    /// unparsed string.
    /// </summary>
    public class SdkVersionAttribute : Attribute
    {
        public string Version { get; private set; }
        /// <summary>
        /// SDK版本号
        /// 根据版本号, Property/Method 是否可用
        /// </summary>
        /// <param name="version">版本号</param>
        public SdkVersionAttribute(string version)
        {
            Version = version;
        }
    }
}
