using System;
using System.Collections.Generic;
using System.IO;

namespace Velrirex.Robot.Common
{
    public static class Utils
    {
        /// <summary>
        /// Never throws. A blank path, a missing file or a delete failure returns false and passes
        /// the reason to onError.
        /// </summary>
        public static bool TryDeleteFile(string path, Action<Exception> onError = null)
        {
            if (string.IsNullOrWhiteSpace(path)) { onError?.Invoke(new ArgumentException(nameof(path))); return false; }
            if (!File.Exists(path)) { onError?.Invoke(new FileNotFoundException(path)); return false; }
            try
            {
                File.Delete(path);
                return true;
            }
            catch (Exception e)
            {
                onError?.Invoke(e);
                return false;
            }
        }

        /// <summary>
        /// Same contract as TryDeleteFile. With recursive false, a non-empty folder fails through
        /// onError.
        /// </summary>
        public static bool TryDeleteDirectory(string path, bool recursive, Action<Exception> onError = null)
        {
            if (string.IsNullOrWhiteSpace(path)) { onError?.Invoke(new ArgumentException(nameof(path))); return false; }
            if (!Directory.Exists(path)) { onError?.Invoke(new DirectoryNotFoundException(path)); return false; }
            try
            {
                Directory.Delete(path, recursive);
                return true;
            }
            catch (Exception e)
            {
                onError?.Invoke(e);
                return false;
            }
        }
        /// <summary>
        /// Copies sPath into dPath, overwriting files that already exist. Each subfolder is also
        /// copied by the recursive call, so its files are copied twice. File targets are built with
        /// Replace, which swaps every occurrence of the folder path, so a file path where that text
        /// appears again further down is mangled.
        /// </summary>
        public static void DeepCopyDirectory(string sPath, string dPath)
        {
            if (!Directory.Exists(dPath))
            {
                Directory.CreateDirectory(dPath);
            }

            //返回包含目录中所有子目录的 DirectoryInfo 对象的数组。
            DirectoryInfo sourceDirectory = new DirectoryInfo(sPath);
            DirectoryInfo[] subDirectories = sourceDirectory.GetDirectories();

            //文件复制到-新路径
            CopyFile(sourceDirectory, dPath);

            //判断是否还有目录
            if (subDirectories.Length > 0)
            {
                foreach (DirectoryInfo fileDir in subDirectories)
                {
                    string strFullDir = fileDir.FullName;                       //原文件夹 path
                    string strDesDir = Path.Combine(dPath, fileDir.Name);       // 新文件夹path
                    // 判断新目录是否存在，如果不在则创建新的目录。
                    if (!Directory.Exists(strDesDir))
                    {
                        Directory.CreateDirectory(strDesDir);
                    }                
                    CopyFile(fileDir, strDesDir);                               //复制文件
                    DeepCopyDirectory(strFullDir, strDesDir);                   //递归调用
                }
            }
        }

        /// <summary>
        /// 复制文件
        /// </summary>
        /// <param name="directory"></param>
        /// <param name="desPath"></param>
        private static void CopyFile(DirectoryInfo directory, string desPath)
        {
            string fullPath = directory.FullName;
            foreach (FileInfo fileInfo in directory.GetFiles())
            {
                // The same Replace caveat applies: every match of fullPath in the file path is
                // swapped.
                string targetFilePath = fileInfo.FullName.Replace(fullPath, desPath);
                fileInfo.CopyTo(targetFilePath, true);
            }
        }
    }
}
