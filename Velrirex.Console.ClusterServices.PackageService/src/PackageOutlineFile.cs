/*
 * Pairs a file name of at most 260 characters with the root node of that file's outline tree.
 */
using System.ComponentModel.DataAnnotations;

namespace Velrirex.Console.ClusterServices.PackageService
{
    public class PackageOutlineFile
    {
        /// <summary>
        /// 文件名称
        /// </summary>
        [StringLength(260)]
        public string FileName { get; set; }

        /// <summary>
        /// 用于识别当前文件根节点的一种虚拟节点标识
        /// 该节点标识通常是该文件根节点的名称组合得到
        /// </summary>
        public PackageOutlineNode RootNode { get; set; }
    }
}
