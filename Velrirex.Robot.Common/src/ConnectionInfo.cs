/*
 *   connectionString :
 *       ConnectionPrefix;ContextUserName;RunningWindowsUserSid;jobId
 */

using Velrirex.Robot.Common;
using System;

namespace Velrirex.Robot.Common
{
    /// <summary>
    /// Identifies the process on each end of a link between agent processes. ToString and the
    /// string constructor round-trip through the form
    /// Prefix;ContextUserName;RunningWindowsUserSid;JobId.
    /// </summary>
    public class ConnectionInfo
    {
        // 定义分隔符
        const char SEPARATOR = ';';

        public ConnectionInfo(string connectionString)
        {
            // No field may contain ';'. Extra segments past the fourth are dropped without error,
            // so "Executor;u;sid;job;x" parses with JobId "job".
            var items = connectionString.Split(SEPARATOR);
            if (items.Length < 4) { throw new ArgumentException(connectionString); }
            // Enum.TryParse is case-sensitive here and also accepts numeric text, so "1" gives
            // Monitor.
            if (Enum.TryParse(items[0], out ConnectionPrefix prefix))
            {
                this.Prefix = prefix;
            }
            else
            {
                throw new ArgumentException(items[0]);
            }
            this.ContextUserName = items[1];
            this.RunningWindowsUserSid = items[2];
            this.JobId = items[3];
        }

        public ConnectionInfo(
            ConnectionPrefix prefix,
            string contextUserName,
            string runningWindowsUserSid,
            string jobId)
        {
            this.Prefix = prefix;
            this.ContextUserName = contextUserName;
            this.RunningWindowsUserSid = runningWindowsUserSid;
            this.JobId = jobId;
        }

        public override string ToString()
        {
            string[] items = { this.Prefix.ToString(), this.ContextUserName, this.RunningWindowsUserSid, this.JobId };
            return string.Join(SEPARATOR.ToString(), items);
        }

        /// <summary>
        /// 进行规则验证的Robot账户
        /// </summary>
        public string ContextUserName { get; set; }

        /// <summary>
        /// 当前执行的进程，所属的WindowsUser-Sid
        /// </summary>
        public string RunningWindowsUserSid { get; set; }

        /// <summary>
        /// Job Id
        /// </summary>
        public string JobId { get; set; }

        /// <summary>
        /// 连接类型
        /// </summary>
        public ConnectionPrefix Prefix { get; set; }

        /// <summary>
        /// 连接类型
        /// </summary>
        public enum ConnectionPrefix
        {
            /// <summary>
            /// 执行
            /// </summary>
            Executor,
            /// <summary>
            /// 状态监控
            /// </summary>
            Monitor,
        }
    }
}
