/*
 * Extension methods that build a ProxyClient from an existing ProxyServer, so the client targets
 * the same server address and endpoint. Both methods produce identical objects, because
 * CreateRobotClient only delegates to CreateClient.
 */
using Velrirex.Robot.Platform.IPCMigration.Models;

namespace Velrirex.Robot.Platform.IPCMigration.Helper
{
    public static class ProxyServerHelper
    {
        /// <summary>
        /// 创建一个ProxyClient
        /// </summary>
        /// <param name="proxyServer"></param>
        /// <param name="jobId"></param>
        /// <param name="projectPath"></param>
        /// <param name="projectName"></param>
        /// <param name="cultureLang"></param>
        /// <param name="arguments"></param>
        /// <returns></returns>
        public static ProxyClient CreateClient(this ProxyServer proxyServer, string jobId, string projectPath,
            string projectName, string cultureLang, Dictionary<string, object> arguments)
        {
            // The ProxyClient constructor first generates its own ServerAddress (port 808 plus a
            // fresh Guid path). The initializer then overwrites that value and EndpointAddress
            // with the server's values. jobId becomes ConnectId and projectName becomes
            // ProjectDisplayName. The arguments dictionary is assigned by reference, so later
            // changes by the caller show up in the client.
            return new ProxyClient
            {
                ServerAddress = proxyServer.ServerAddress,
                EndpointAddress = proxyServer.EndpointAddress,
                Arguments = arguments,
                CultureLang = cultureLang,
                ProjectPath = projectPath,
                ProjectDisplayName = projectName,
                ConnectId = jobId
            };
        }

        /// <summary>
        /// 创建一个机器人客户端
        /// </summary>
        /// <param name="proxyServer"></param>
        /// <param name="jobId"></param>
        /// <param name="projectPath"></param>
        /// <param name="projectName"></param>
        /// <param name="cultureLang"></param>
        /// <param name="arguments"></param>
        /// <returns></returns>
        public static ProxyClient CreateRobotClient(this ProxyServer proxyServer, string jobId, string projectPath,
            string projectName, string cultureLang, Dictionary<string, object> arguments)
        {
            return CreateClient(proxyServer, jobId, projectPath, projectName, cultureLang, arguments);
        }
    }
}
