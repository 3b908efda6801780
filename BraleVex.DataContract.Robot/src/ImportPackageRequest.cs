/*
 * Request carrying package name, version, description and an arguments string. The package itself
 * can come as raw bytes or as a path, and nothing here checks which one is filled.
 */
using System;

namespace BraleVex.DataContract.Robot
{
    /// <summary>
    /// 通过dgs-manage平台本地导入包
    /// </summary>
    public class ImportPackageRequest
    {
        public String Name { get; set; }
        public String Version { get; set; }
        public String Description { get; set; }
        public string Arguments { get; set; }
        /// <summary>
        /// 包文件内容
        /// </summary>
        public byte[] DgsFile { get; set; }

        public string DgsFilePath { get; set; }
    }
}
