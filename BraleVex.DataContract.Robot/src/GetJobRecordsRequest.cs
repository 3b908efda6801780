using BraleVex.DataContract.Robot.Enums;
using System;
using System.Collections.Generic;

namespace BraleVex.DataContract.Robot
{
    /// <summary>
    /// 获取机器人上报的作业执行记录列表
    /// </summary>
    [Serializable]
    public class GetJobRecordsRequest
    {
        /// <summary>
        /// 获取指定Id及之前的作业执行记录
        /// </summary>
        public string JobId { get; set; }
        /// <summary>
        /// 获取指定条数
        /// </summary>
        public int? Count { get; set; }
        /// <summary>
        /// 指定的Id不包括在查询结果中
        /// </summary>
        public long? MaxId { get; set; }
        /// <summary>
        /// 作业状态包括查询
        /// </summary>
        public IList<JobStatus> Statuses { get; set; }
        /// <summary>
        /// 作业状态不包括查询
        /// </summary>
        public IList<JobStatus> StatusExcluded { get; set; }
        /// <summary>
        /// 排序字段
        /// </summary>
        public string OrderByField { get; set; }
        /// <summary>
        /// 是否降序
        /// </summary>
        public bool OrderByDescending { get; set; }

        /// <summary>
        /// 作业来源
        /// </summary>
        /// <remarks>为null或者长度为0表示所有</remarks>
        public List<JobSource> JobSources { get; set; }

        /// <summary>
        /// 工作流要包含得名称，通过此字段可以过滤日志文件名
        /// </summary>
        public string WorkflowName { get; set; }
        /// <summary>
        /// 作业状态
        /// </summary>
        public JobStatus Status { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        /// <remarks>为null表示不限制最小时间</remarks>
        public DateTime? StartDateTime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        /// <remarks>为null表示不限制最大时间</remarks>
        public DateTime? EndDateTime { get; set; }
        /// <summary>
        /// 流程ID
        /// </summary>
        public string PackageId { get; set; }
        /// <summary>
        /// 流程版本ID
        /// </summary>
        public string PackageVersionId { get; set; }

    }
}
