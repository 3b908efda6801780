/*
 * Describes one console package version by id, remark and version string, together with a list of
 * ArgumentDto entries for its arguments.
 */
using System.Collections.Generic;
using Velrirex.Robot.Service.Abstractions.Service.Dto;

namespace Velrirex.Robot.Service.Abstractions.Model
{
    public class ConsolePackageVersion
    {
        /// <summary>
        /// 包版本Id
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 包备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 包版本
        /// </summary>
        public string Version { get; set; }
        
        public List<ArgumentDto> Arguments { get; set; }
    }
}
