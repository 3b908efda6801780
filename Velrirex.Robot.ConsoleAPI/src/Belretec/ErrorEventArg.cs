using System;

namespace Velrirex.Robot.ConsoleAPI.Belretec
{
    /// <summary>
    /// Passed to OnError; ErrorCode is 0 and Message is empty when the server sent no body.
    /// </summary>
    class ErrorEventArg : EventArgs
    {
        /// <summary>
        /// 错误码
        /// </summary>
        public int ErrorCode { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string Message { get; set; }
    }
}
