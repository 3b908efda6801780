/*
 * Serializable request selecting a Windows session by numeric id and carrying the caller's
 * elevation flag.
 */
using System;

namespace BraleVex.DataContract.Robot
{
    /// <summary>
    /// 获取Monitor进程信息
    /// </summary>
    [System.Serializable]
    public class GetMonitorInfoRequest
    {
        /// <summary>
        /// Any use of this property raises an obsolete warning at compile time.
        /// </summary>
        [Obsolete]
        public String WindowsUserName { get; set; }

        /// <summary>
        /// Monitor进程某session下的信息
        /// </summary>
        public uint WindowsSessionId { get; set; }
        /// <summary>
        /// 调用者（是否提权(false-只需要获取修改一般权限配置的权限)）
        /// </summary>
        public bool IsAdmin { get; set; }
    }
}
