/*
 * Keys a log row by file, index offset, type and level; Id joins the enum names, e.g.
 * "System-Error".
 */
using ExecutionService.Abstractions.Enum;

namespace Velrirex.Console.ClusterServices.ExecutionService.Entity
{
    public class FileRowKey
    {
        public string Id => $"{LogType}-{LogLevel}";
        public string FileNameWithoutExtension { get; set; }
        public long IndexOffset { get; set; }
        public LogType LogType { get; set; }
        public LogLevel LogLevel { get; set; }
    }
}
