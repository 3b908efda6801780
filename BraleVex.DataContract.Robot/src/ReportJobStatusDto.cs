using BraleVex.DataContract.Robot.Enums;
using System;

namespace BraleVex.DataContract.Robot
{
    /// <summary>
    /// 上报作业状态实体
    /// </summary>
    public class ReportJobStatusDto
    {
        /// <summary>
        /// 作业标识
        /// </summary>
        [Obsolete("Use property of JobRecord instead")]
        public string Id { get; set; }

        /// <summary>
        /// 作业名称
        /// </summary>
        [Obsolete("Use property of JobRecord instead")]
        public string Name { get; set; }

        /// <summary>
        /// 作业状态
        /// </summary>
        [Obsolete("Use property of JobModel instead")]
        public JobStatus Status { get; set; }

        /// <summary>
        /// 日志所在目录
        /// </summary>
        [Obsolete("Use property of JobRecord instead")]
        public string LogPath { get; set; }

        /// <summary>
        /// 作业执行记录
        /// </summary>
        public JobRecordDto JobRecord { get; set; }
    }
}
