using Velrirex.Console.ClusterServices.RobotService.DTO.Request;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Velrirex.Console.ClusterServices.RobotClient
{
    /// <summary>
    /// Client connection lifecycle. As an IAsyncDisposable it works with await using. The event
    /// handlers return Task, so subscribers can do async work when the connection closes or
    /// reconnects.
    /// </summary>
    public interface IRobotClient:IAsyncDisposable
    {
        /// <summary>
        /// 连接服务端
        /// </summary>
        /// <param name="req"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        Task StartAsync(RobotRegisterRequestDTO req, CancellationToken token);

        /// <summary>
        /// 停止连接
        /// </summary>
        /// <returns></returns>
        Task StopAsync();

        /// <summary>
        /// 连接关闭
        /// </summary>
        event Func<Exception, Task> Closed;

        /// <summary>
        /// 重连成功
        /// </summary>
        event Func<string, Task> Reconnected;

        /// <summary>
        /// 开始重连
        /// </summary>
        event Func<Exception, Task> Reconnecting;
    }
}
