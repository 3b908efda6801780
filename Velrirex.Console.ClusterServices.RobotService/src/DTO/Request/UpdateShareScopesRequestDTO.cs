/*
 * A request to share a robot with targets of one type, listed by their ids.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Velrirex.Console.ClusterServices.RobotService.Enums;
using Velrirex.Console.Localization;

namespace Velrirex.Console.ClusterServices.RobotService.DTO.Request
{
    public class UpdateShareScopesRequestDTO
    {
        /// <summary>
        /// 共享目标 id 列表
        /// </summary>
        [Description("share to ids")]
        public List<Guid> ShareTo { get; set; }

        /// <summary>
        /// 共享目标类型
        /// </summary>
        [Description("share to type")]
        [Required(ErrorMessageResourceName = nameof(Resource.ParameterCanNotBeNull), ErrorMessageResourceType = typeof(Resource))]
        public ShareScopeType Type { get; set; }
    }
}
