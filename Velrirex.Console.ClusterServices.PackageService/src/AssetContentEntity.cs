namespace Velrirex.Console.ClusterServices.PackageService
{
    /// <summary>
    /// 资产内容
    /// </summary>
    public class AssetContentEntity
    {
        /// <summary>
        /// 指定此参数上传的文件是否执行加密
        /// </summary>
        public bool IsRequiredEncryption { get; set; }
    }
}
