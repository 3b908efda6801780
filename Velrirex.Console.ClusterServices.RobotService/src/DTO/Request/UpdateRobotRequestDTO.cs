/*
 * Carries a console request to update a robot's settings, with data annotations that enforce input
 * rules when the model is validated. Name is required and capped at 30 characters, Description at
 * 200, and Tags at 20 entries through CollectionCount; their error messages come from the
 * localized Resource class. Unlike these, the ThresholdSettings dictionary, the email list and the
 * identifier fields carry no size or format checks. The two bool flags default to true, so a
 * request body that omits them reads as true. AbortCurrentJob is nullable, so a request can leave
 * it unset and have it read as null rather than false.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Velrirex.Console.ClusterServices.RobotService.Enums;
using Velrirex.Console.DataAbstractions;
using Velrirex.Console.Localization;

namespace Velrirex.Console.ClusterServices.RobotService.DTO.Request
{
    /// <summary>
    /// 控制台给机器人下发的根据状态决定是否更新机器人的请求
    /// </summary>
    public class UpdateRobotRequestDTO
    {
        /// <summary>
        /// 是否更新机器人描述
        /// </summary>
        [Description("need update description")]
        public bool UpdateDescription { get; set; } = true;

        /// <summary>
        /// 是否更新预警动作及阈值设置
        /// </summary>
        [Description("update exceeded actions and threshold settings")]
        public bool UpdateExceededSettings { get; set; } = true;

        /// <summary>
        /// 机器人名称, 变更timestamp
        /// </summary>
        [Description("robot name")]
        [Required(ErrorMessageResourceName = nameof(Resource.ParameterCanNotBeNull), ErrorMessageResourceType = typeof(Resource))]
        [MaxLength(30, ErrorMessageResourceName = nameof(Resource.ParameterMaximumLimit), ErrorMessageResourceType = typeof(Resource))]
        public string Name { get; set; }

        /// <summary>
        /// 机器人描述
        /// </summary>
        [Description("robot description")]
        [MaxLength(200, ErrorMessageResourceName = nameof(Resource.ParameterMaximumLimit), ErrorMessageResourceType = typeof(Resource))]
        public string Description { get; set; }

        /// <summary>
        /// 标签列表
        /// </summary>
        [Description("tags, max 20 tags")]
        [CollectionCount(20, "max 20 tags", ErrorMessageResourceName = nameof(Resource.ParameterMaximumLimit), ErrorMessageResourceType = typeof(Resource))]
        public IList<string> Tags { get; set; }

        /// <summary>
        /// 硬件资源使用率超过阈值时接收通知的邮箱地址列表
        /// </summary>
        [Description("emails recipient when robot hardware resource usage exceeded threshold")]
        public List<string> ThresholdWarningEmails { get; set; }

        /// <summary>
        /// 接收警告邮件的邮箱地址
        /// </summary>
        [Obsolete]
        [Description("email recipient when robot hardware resource usage exceeded threshold")]
        public string RecipientWhenExceeded { get; set; }

        /// <summary>
        /// 如果机器人正在执行任务实例，系统将终止它，并通知机器人上的用户，任务的执行被拒绝了
        /// </summary>
        [Description("abort robot current running job if set to true")]
        public bool? AbortCurrentJob { get; set; }

        /// <summary>
        /// 硬件资源使用率预警阈值设置
        /// </summary>
        [Description("threshold settings on properities named 'cpu','memory','io','network',unit in %,%,tims/s, kb/s")]
        public Dictionary<string, int?> ThresholdSettings { get; set; }

        /// <summary>
        /// 监听的机器人状态
        /// </summary>
        public IEnumerable<RobotStatus> ListeningStatus { get; set; }
        
        /// <summary>
        /// Null leaves the company unset in this request.
        /// </summary>
        public Guid? CompanyId { get; set; }

        /// <summary>
        /// Nullable like CompanyId, so a request that omits it deserializes to null, and no
        /// annotation constrains its value.
        /// </summary>
        public Guid? DepartmentId { get; set; }

        /// <summary>
        /// Has no Required or MaxLength attribute, so null, empty and strings of any length all
        /// pass annotation validation.
        /// </summary>
        public string ServerSku { get; set; }
    }
}
