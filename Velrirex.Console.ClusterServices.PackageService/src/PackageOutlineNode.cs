/*
 * One node of an outline tree, with a reference id, a name, an activity flag and nested child
 * nodes.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velrirex.Console.ClusterServices.PackageService
{
    public class PackageOutlineNode
    {
        /// <summary>
        /// 子节点ID的组合
        /// 所属文件 + "|" + RefId
        /// </summary>
        [NotMapped]
        public string NodeId => FileName + "|" + RefId;

        /// <summary>
        /// NodeId joins FileName and RefId with a bar, e.g. "Main" and "7" give "Main|7". FileName
        /// is NotMapped, so a node read back from storage has it null and NodeId reads "|7" until
        /// it is set again.
        /// </summary>
        public string RefId { get; set; }

        /// <summary>
        /// 子节点名称（类型或方法名）
        /// </summary>
        [StringLength(128)]
        public string Name { get; set; }

        /// <summary>
        /// 所属文件
        /// </summary>
        [NotMapped]
        public string FileName { get; set; }

        public bool IsActivity { get; set; }

        /// <summary>
        /// 子节点集合
        /// </summary>
        public IList<PackageOutlineNode> SubItems { get; set; }
    }
}
