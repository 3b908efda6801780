/*
 * Describes a file to upload: full path, job id, an IsNewFile flag that starts true, and
 * ExtraData, which starts as an empty dictionary.
 */
using System.Collections.Generic;

namespace Velrirex.Robot.Service.Abstractions.Worker.Console.Model
{
    public class UploadFileModel
    {
        /// <summary>
        /// 文件全路径
        /// </summary>
        public string FileFullName { get; set; }

        /// <summary>
        /// Job日志标记为正在上传
        /// </summary>
        public bool IsNewFile { get; set; } = true;

        public string JobId { get; set; }

        public Dictionary<string, string> ExtraData { get; set; } = new Dictionary<string, string>();
    }
}
