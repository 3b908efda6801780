using System;
using System.Collections.Generic;

namespace BraleVex.DataContract.Robot
{
    /// <summary>
    /// A package with all of its versions.
    /// </summary>
    public class WorkflowPackageDto
    {
        /// <summary>
        /// 包id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 包名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 版本列表
        /// </summary>
        public List<WorkflowPackageVersionDto> Versions { get; set; }
    }


    /// <summary>
    /// One package version. Type is 0 for normal and 1 for monitor mode; a null IsRunAsAdmin leaves
    /// elevation undecided.
    /// </summary>
    public class WorkflowPackageVersionDto
    {
        /// <summary>
        /// 版本Id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 版本号
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 参数
        /// </summary>
        public string Parameters { get; set; }

        /// <summary>
        /// 以管理员身份运行
        /// </summary>
        public bool? IsRunAsAdmin { get; set; }

        /// <summary>
        /// 包类型-0普通,1.监控模式
        /// </summary>
        public int Type { get; set; }
    }
}
