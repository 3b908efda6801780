/*
 * Plain settable data holder: a path, its folder, a last write time and a folder-deletion flag.
 */
using System;

namespace Velrirex.Robot.Service.Worker.Model
{
    public class DeleteFileInfo
    {
        public DateTime LastWriteTime { get; set; }
        public string Path { get; set; }
        public bool DeleteFolder { get; set; }
        public string Folder { get; set; }
    }
}
