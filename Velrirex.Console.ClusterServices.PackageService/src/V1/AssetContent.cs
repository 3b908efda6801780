namespace Velrirex.Console.ClusterServices.PackageService.V1
{
    /// <summary>
    /// 资产内容
    /// </summary>
    public class AssetContent
    {
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 指定此参数上传的文件是否执行加密
        /// </summary>
        public bool IsRequiredEncryption { get; set; }
    }
}
