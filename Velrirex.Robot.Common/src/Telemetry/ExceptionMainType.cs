namespace Velrirex.Robot.Common.Telemetry
{
    /// <summary>
    /// Values are implicit, so inserting a member shifts every later value; the names themselves
    /// are reported via ToString.
    /// </summary>
    public enum ExceptionMainType
    {
        Startup,
        Unhandled,
        Business,
        /// <summary>
        /// 与Console通信异常
        /// </summary>
        ConsoleCommunicationService,
        /// <summary>
        /// 服务异常
        /// </summary>
        Service,
    }
}
