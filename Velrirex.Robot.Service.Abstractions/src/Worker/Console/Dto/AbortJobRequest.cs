namespace Velrirex.Robot.Service.Abstractions.Worker.Console.Dto
{
    /// <summary>
    /// 终止任务命令
    /// </summary>
    public class AbortJobRequest
    {
        /// <summary>
        /// Robot任务Id
        /// </summary>
        public string JobId { get; set; }

        /// <summary>
        /// 操作者
        /// </summary>
        public string Operator { get; set; }

        /// <summary>
        /// 是否仅停止Console发起的任务
        /// </summary>
        public bool IsOnlyStopConsoleJob { get; set; }

        /// <summary>
        /// 错误码
        /// </summary>
        public int? ErrorCode { get; set; }
    }
}
