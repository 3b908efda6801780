using System;
using System.Collections.Generic;

namespace Velrirex.Console.ClusterServices.PackageService
{
    /// <summary>
    /// Argument types whose values can be edited as text.
    /// </summary>
    public static class PackageVersionMetadata
    {
        private static readonly HashSet<string> EditableTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "String", "Boolean", "Char", "Byte", "Int16", "Int32", "Int64", "UInt16", "UInt32", "UInt64",
            "Single", "Double", "Decimal", "DateTime", "DateTimeOffset", "TimeSpan", "Guid",
        };

        /// <summary>
        /// The type's short name decides, so "System.Int32" and its assembly-qualified form agree;
        /// a blank type is not editable.
        /// </summary>
        public static bool AllowEdit(string type)
        {
            var name = TypeHelper.TrySimplify(type)?.Short;
            return name != null && EditableTypes.Contains(name);
        }
    }
}
