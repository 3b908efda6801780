namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    /// <summary>
    /// 机器人版本信息
    /// </summary>
    public class RobotInfoDto
    {
        /// <summary>
        /// 是否激活
        /// </summary>
        public bool IsActivated { get; set; }

        /// <summary>
        /// 机器人名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 机器人版本
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// 机器码
        /// </summary>
        public string MachineCode { get; set; }

        /// <summary>
        /// SKU
        /// </summary>
        public string Sku { get; set; }

        /// <summary>
        /// 服务Windows用户名
        /// </summary>
        public string WorkerName { get; set; }

        /// <summary>
        /// 是否绑定控制台
        /// </summary>
        public bool? IsConnected { get; set; }
    }
}
