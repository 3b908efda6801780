using System;

namespace Velrirex.Console.ClusterServices.PackageService.V1
{
    /// <summary>
    /// V1 form of a run argument, without cached or derived values.
    /// </summary>
    public class PackageVersionArgument
    {
        /// <summary>
        /// 参数名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 参数类型
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// 参数方向
        /// </summary>
        public PackageVersionArgumentDirection Direction { get; set; }

        /// <summary>
        /// 默认值
        /// </summary>
        public string DefaultValue { get; set; }

        /// <summary>
        /// 资产内容
        /// </summary>
        public AssetContent AssetContent { get; set; }

        /// <summary>
        /// 是否为必须参数
        /// </summary>
        public bool? Required { get; set; }

        /// <summary>
        /// 参数类型是否支持
        /// </summary>
        public bool? IgnoreSupportCheck { get; set; }
    }
}
