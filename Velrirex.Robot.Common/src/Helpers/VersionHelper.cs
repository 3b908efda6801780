/*
 * Reads product versions from file version resources, either of the process entry assembly or of a
 * given file, and returns them as FileVersionInfo or parsed into System.Version.
 */
using System;
using System.Diagnostics;
using System.Reflection;

namespace Velrirex.Robot.Common.Helpers
{
    public class VersionHelper
    {
        /// <summary>
        /// 获取当前执行程序入口集【仅供界面程序使用】
        /// </summary>
        /// <returns></returns>
        public static FileVersionInfo GetCurrentVersion()
        {
            try
            {
                // Any failure, including a null entry assembly, yields null instead of an
                // exception.
                return FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location ?? "");
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 获取当前程序版本号字符集【仅供界面程序使用】
        /// </summary>
        /// <returns></returns>
        public static Version GetCurrentVersionV2()
        {
            // Expects a non-null FileVersionInfo and a ProductVersion in dotted numeric form that
            // Version can parse.
            return new Version(GetCurrentVersion().ProductVersion);
        }

        /// <summary>
        /// 获取指定文件的产品版本号字符
        /// </summary>
        /// <param name="file">文件</param>
        /// <returns></returns>
        public static Version GetFileVersion(string file)
        {
            return new Version(FileVersionInfo.GetVersionInfo(file).ProductVersion);
        }
    }
}
