/*
 * Declares an asynchronous contract for reporting a robot run's heartbeat, logs, final result and
 * video, the last three keyed by run instance id, plus the result status values.
 */
using Velrirex.Robot.ConsoleAPI.Belretec.DTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velrirex.Robot.ConsoleAPI.Belretec
{
    interface IBelretecRobot
    {
        Task Heartbeat();

        Task ReportLogs(string runInstanceId, List<LogModel> logs);

        /// <summary>
        /// A null errorCode reports a finish without any code.
        /// </summary>
        Task ReportFinish(string runInstanceId, RunInstanceResultStatus result, int? errorCode);

        Task ReportVideo(string runInstanceId, string videoPath);
    }

    enum RunInstanceResultStatus
    {
        /// <summary>
        /// 成功
        /// </summary>
        Success = 0,

        /// <summary>
        /// 已取消
        /// </summary>
        Cancelled = 1,

        /// <summary>
        /// 失败
        /// </summary>
        Failed = 2,

        /// <summary>
        /// These aliases share values 1 and 2 with Cancelled and Failed, so both names compare
        /// equal.
        /// </summary>
        Cancel = Cancelled,
        Fail = Failed
    }
}
