using BraleVex.DataContract.Robot.Enums;
using System;

namespace BraleVex.DataContract.Robot
{
    /// <summary>
    /// 机器人执行的作业状态实体
    /// </summary>
    [Serializable]
    public class JobStatusDto
    {
        /// <summary>
        /// 作业状态
        /// </summary>
        public JobStatus Status { get; set; }
    }
}
