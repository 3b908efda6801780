using BraleVex.DataContract.Robot;
using BraleVex.DataContract.Robot.Enums;
using System;
using System.Xml.Serialization;

namespace BraleVex.DataContract.Robot
{
    /// <summary>
    /// 机器人执行的作业实体
    /// </summary>
    [Obsolete]
    public class JobDto
    {

        /// <summary>
        /// 作业标识
        /// </summary>
        public String Id { get; set; }

        /// <summary>
        /// 作业名称
        /// </summary>
        public String Name { get; set; }

        /// <summary>
        /// 作业状态
        /// </summary>
        public JobStatus Status { get; set; }

        /// <summary>
        /// 作业执行用户
        /// </summary>
        public String UserName { get; set; }

        /// <summary>
        /// 作业发布源（比如Session）
        /// </summary>
        public JobSource Source { get; set; }


        /// <summary>
        /// 版本号
        /// </summary>
        public String Version { get; set; }

        /// <summary>
        /// 作业文件ID
        /// </summary>
        public String DgsId { get; set; }

        /// <summary>
        /// 执行作业时的执行器退出代码
        /// </summary>
        public int? ExecutorExitCode { get; set; }


        /// <summary>
        /// 发布版本ID
        /// </summary>
        public String PackageVersionId { get; set; }

        /// <summary>
        /// 发布版本
        /// </summary>
        public String PackageVersion { get; set; }

        /// <summary>
        /// Identifier of the job this one was created from.
        /// </summary>
        public string SourceJobId { get; set; }
    }
}
