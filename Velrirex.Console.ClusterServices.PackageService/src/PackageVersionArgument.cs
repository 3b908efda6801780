/*
 * Describes one argument of a package version: its name, type text, direction, default value and
 * optional asset content. ShortType comes lazily from TypeHelper.TrySimplify, and AllowEdit from
 * the IgnoreSupportCheck flag or PackageVersionMetadata; both are cached in private fields.
 * AssignOutputArgumentsValues copies default values from a source list onto the Out and InOut
 * entries of a target list, matched by name.
 */
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;

namespace Velrirex.Console.ClusterServices.PackageService
{
    public class PackageVersionArgument
    {
        /// <summary>
        /// 参数名称
        /// </summary>
        [StringLength(255)]
        public string Name { get; set; }

        public string Type { get; set; }

        /// <summary>
        /// 参数类型是否可编辑
        /// </summary>
        private bool? allowEdit;
        public bool AllowEdit
        {
            get
            {
                // The first read decides and caches the value: IgnoreSupportCheck true forces
                // true, otherwise PackageVersionMetadata.AllowEdit(Type) decides. Later changes to
                // Type or IgnoreSupportCheck do not affect the cached result.
                allowEdit = allowEdit ?? (IgnoreSupportCheck == true ? true : PackageVersionMetadata.AllowEdit(Type));
                return allowEdit.Value;
            }
        }

        /// <summary>
        /// 参数类型
        /// </summary>
        private string shortType;
        public string ShortType
        {
            get
            {
                // While the cached value is blank, each read tries simplification again, so a Type
                // that simplifies to null is retried every time. A non-blank value given through
                // the setter is returned as is.
                if (string.IsNullOrWhiteSpace(shortType))
                {
                    shortType = TypeHelper.TrySimplify(Type)?.Short;
                }
                return shortType;
            }
            set { shortType = value; }
        }

        /// <summary>
        /// 参数类型全名
        /// </summary>
        [StringLength(255)]
        public string TypeName { get; set; }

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
        private AssetContentEntity assetContent;
        public AssetContentEntity AssetContent
        {
            get
            {
                // The stored asset content is exposed only when DefaultValue is non-blank; with a
                // blank default the getter returns null but keeps the field.
                if (assetContent != null && string.IsNullOrWhiteSpace(this.DefaultValue))
                {
                    return null;
                }
                else
                {
                    return assetContent;
                }
            }
            set
            {
                assetContent = value;
            }
        }

        /// <summary>
        /// 内置类型的参数不需要检查类型是否支持
        /// </summary>
        public bool? IgnoreSupportCheck { get; set; }

        public bool? Required { get; set; }

        public static IList<PackageVersionArgument> AssignOutputArgumentsValues(IEnumerable<PackageVersionArgument> target, IEnumerable<PackageVersionArgument> source)
        {
            if (source == null)
            {
                throw new System.ArgumentNullException();
            }

            // A null target gives an empty list. The list is new, but its elements are the
            // caller's own objects, so their DefaultValue changes in place. An output with no
            // same-named source entry gets null, and duplicate names in source resolve to the
            // first match.
            var newList = (target ?? new List<PackageVersionArgument>()).ToList();
            newList.ForEach(e =>
            {
                if (e.Direction == PackageVersionArgumentDirection.InOut || e.Direction == PackageVersionArgumentDirection.Out)
                {
                    e.DefaultValue = source.Where(x => x.Name == e.Name).FirstOrDefault()?.DefaultValue;
                }
            });

            return newList;
        }
    }
}
