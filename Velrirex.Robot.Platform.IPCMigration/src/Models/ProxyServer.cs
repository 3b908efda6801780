/*
 * Holds the net.tcp address and endpoint name of a local WCF server.
 */
using System;
using Velrirex.Robot.Platform.IPCMigration.Helper;
using Newtonsoft.Json;

namespace Velrirex.Robot.Platform.IPCMigration.Models
{
    [global::System.Serializable]
    public class ProxyServer
    {
        public ProxyServer(bool autoDetectAvailablePort = false)
        {
            // The port is 808 unless auto-detect is requested, which picks a free port without
            // writing it to shared memory. {Guid:N} adds 32 hex digits without hyphens, making
            // each instance's path unique.
            ServerAddress =
                $"net.tcp://127.0.0.1:{(autoDetectAvailablePort ? IPCHelper.GenerateAvailablePort(false) : 808)}/{Guid.NewGuid():N}";
            EndpointAddress = $"VelrirexServer";
        }

        public string ServerAddress { get; set; }

        /// <summary>
        /// 默认名称 VelrirexServer
        /// </summary>
        public string EndpointAddress { get; set; }
    }
}
