/*
 * Serializable shapes for console data: ConsoleInfo pairs a string map of tenant details with a
 * list of ResourceGroupData entries, each an id, name and path. Both collections stay null unless
 * a caller assigns them.
 */
using System.Collections.Generic;

namespace BraleVex.DataContract.Console
{
    /// <summary>
    /// 资源组数据
    /// </summary>
    [System.Serializable]
    public class ResourceGroupData
    {
        public string ResourceGroupId { get; set; }
        public string ResourceGroupName { get; set; }
        public string ResourceGroupPath { get; set; }
    }


    /// <summary>
    /// 控制器的信息
    /// </summary>
    [System.Serializable]
    public class ConsoleInfo
    {
        /// <summary>
        /// 扩展字符串表（用于存储租户ID，如果是多租户则必填，如果是单租户则选填）
        /// 用于标识谁是Tenant，谁是OrganizationUser
        /// </summary>
        public Dictionary<string, string> TenantInfo { get; set; }

        /// <summary>
        /// 资源组列表（用于存储机器能被分配到哪些资源组里）
        /// </summary>
        public List<ResourceGroupData> ResourceGroups { get; set; }
    }
}
