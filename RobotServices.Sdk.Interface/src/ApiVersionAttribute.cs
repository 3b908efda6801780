using System;

namespace RobotServices.Sdk.Interface
{
    /// <summary>
    /// Marks a callback member with the protocol version that introduced it; the version is kept as
    /// an unparsed string.
    /// </summary>
    public class ApiVersionAttribute : Attribute
    {
        public string Version { get; private set; }
        /// <summary>
        /// API版本号
        /// 根据版本号, Property/Method 是否可用
        /// </summary>
        /// <param name="version">版本号</param>
        public ApiVersionAttribute(string version)
        {
            Version = version;
        }
    }
}
