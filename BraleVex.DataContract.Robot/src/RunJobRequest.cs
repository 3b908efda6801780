using BraleVex.DataContract.Robot.Enums;
using System;

namespace BraleVex.DataContract.Robot
{
    /// <summary>
    /// RunJobService请求实体
    /// </summary>
    [Serializable]
    public class RunJobRequest
    {
        /// <summary>
        /// 作业发布源（比如Session）
        /// </summary>
        public JobSource Source { get; set; }

        /// <summary>
        /// 作业执行用户
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 流程版本ID
        /// </summary>
        public string VersionId { get; set; }

        /// <summary>
        /// 进程名称
        /// </summary>
        public string PackageName { get; set; }

        /// <summary>
        /// 进程版本
        /// </summary>
        public string PackageVersion { get; set; }

        /// <summary>
        /// 工程路径
        /// </summary>
        public string ProjectPath { get; set; }

        /// <summary>
        /// 包ID
        /// </summary>
        public string PackageId { get; set; }

        /// <summary>
        /// 运行选项
        /// </summary>
        public RunJobOptionDto Option { get; set; }

        /// <summary>
        /// 指定要执行的会话（不指定则在pip会话）
        /// </summary>
        public uint? TargetSessionId { get; set; }
    }
}
