namespace Velrirex.Robot.Service.Abstractions.Worker.Console.Dto
{
    /// <summary>
    /// 请求远程创建会话命令
    /// </summary>
    public class PrepareRemoteDesktopRequest
    {
        /// <summary>
        /// 机器人ID
        /// </summary>
        public string RobotId { get; set; }

        /// <summary>
        /// 内网穿透服务器连接串
        /// </summary>
        public string NATServerHostName { get; set; }

        /// <summary>
        /// 内网穿透服务器端口
        /// </summary>
        public string NATServerPort { get; set; }
    }
}
