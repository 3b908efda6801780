/*
 * Picks a free local TCP port and can pass it to another process through a named shared-memory
 * block. One side calls GenerateAvailablePort(true) to store the port as an Int32 at offset 0, and
 * the other side reads it back with GetWcfNetTcpServicePortFromShareMemory.
 */
using System.IO.MemoryMappedFiles;
using System.Net.NetworkInformation;

namespace Velrirex.Robot.Platform.IPCMigration.Helper
{
    public static class IPCHelper
    {
        private static readonly string PortSMName = "PortHandShake";

        /// <param name="writeIntoShareMemory">是否把可用端口写在共享内存中(true:是 false:否)</param>
        public static int GenerateAvailablePort(bool writeIntoShareMemory = false)
        {
            // The starting point is 8008 plus a random 0 to 999, giving 8008 to 9007. While the
            // port has an active TCP listener the loop steps up by one; for example, if 8500 is
            // busy it tries 8501.
            int port = 8008 + new System.Random().Next(0, 1000); // 三位数就可以了
            // 判断如果端口已在使用中,就在此取一个
            while (IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners().Select(p => p.Port)
                       .Contains(port)) ++port;
            if (writeIntoShareMemory == true)
            {
                MemoryMappedFile mmf = MemoryMappedFile.CreateOrOpen(PortSMName, 32, MemoryMappedFileAccess.ReadWrite);
                MemoryMappedViewAccessor accessor =
                    mmf.CreateViewAccessor(0, 4);
                accessor.Write(0, 4);
                accessor.WriteArray(0, new int[] { port }, 0, 1);
            }

            return port;
        }

        /// <summary>
        /// 查询端口号
        /// </summary>
        public static int GetWcfNetTcpServicePortFromShareMemory()
        {
            try
            {
                using MemoryMappedFile mmf = MemoryMappedFile.OpenExisting(PortSMName);
                MemoryMappedViewAccessor accessor =
                    mmf.CreateViewAccessor(0, 4);
                return accessor.ReadInt32(0);
            }
            catch (FileNotFoundException)
            {
                // Raised when no block with that name exists; callers get a generic Exception
                // instead of the FileNotFoundException.
                throw new System.Exception("no port found");
            }
        }
    }
}
