using System;
using System.Collections.Generic;
using BraleVex.DataContract.Robot.Enums;

namespace BraleVex.DataContract.Robot
{
    /// <summary>
    /// 机器人执行的作业执行记录实体
    /// </summary>
    public class JobRecordDto
    {
        /// <summary>
        /// 作业标识
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 作业名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 作业状态
        /// </summary>
        public JobStatus Status { get; set; }

        /// <summary>
        /// 作业执行用户
        /// </summary>
        public string RunWinUserName { get; set; }

        /// <summary>
        /// 作业发布源（比如Session）
        /// </summary>
        public JobSource Source { get; set; }

        /// <summary>
        /// 执行作业时的执行器退出代码
        /// </summary>
        public int? ExecutorExitCode { get; set; }

        /// <summary>
        /// 发布版本ID
        /// </summary>
        public string PackageVersionId { get; set; }

        /// <summary>
        /// 发布版本
        /// </summary>
        public string PackageVersion { get; set; }

        /// <summary>
        /// 包ID
        /// </summary>
        public string PackageId { get; set; }
        /// <summary>
        /// 作业对应的工作流路径
        /// </summary>
        public string WorkflowPath { get; set; }

        /// <summary>
        /// Identifier of the job this record was created from.
        /// </summary>
        public string SourceJobId { get; set; }

        /// <summary>
        /// Non-nullable, so a record that was never given a value holds DateTime.MinValue.
        /// </summary>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// 日志所在目录
        /// </summary>
        public string LogPath { get; set; }

        /// <summary>
        /// 日志文件完整路径
        /// </summary>
        public string LogFileFullName { get; set; }

        /// <summary>
        /// 执行参数
        /// </summary>
        [Obsolete]
        public List<ArgumentItem> Arguments { get; set; }

        /// <summary>
        /// 录制文件ID
        /// </summary>
        public long RecordId { get; set; }
        /// <summary>
        /// 是否开启录制
        /// </summary>
        [Obsolete]
        public bool EnableRecord { get; set; }

        /// <summary>
        /// 录制模式
        /// </summary>
        [Obsolete]
        public JobVideoRecordType RecordType { get; set; }

        /// <summary>
        /// 是否使用Administrator权限运行（不应该影响计算）
        /// </summary>
        /// <remarks>缺省为True，需要以普通权限运行时显式指定</remarks>
        [Obsolete]
        public bool RunAsAdmin { get; set; }

        /// <summary>
        /// 是否需要发生错误时截屏
        /// </summary>
        [Obsolete]
        public bool IsNeedScreenshot { get; set; }

        /// <summary>
        /// 运行选项
        /// </summary>
        public RunJobOptionDto RunOptions { get; set; }

        /// <summary>
        /// 任务计划id
        /// </summary>
        public long TaskSchedulerId { get; set; }
        /// <summary>
        /// 任务计划名称
        /// </summary>
        public string TaskSchedulerName { get; set; }
    }
}
