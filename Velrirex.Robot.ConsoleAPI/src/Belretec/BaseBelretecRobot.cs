/*
 * Abstract contract for a robot that talks to a gateway. Subclasses implement the heartbeat and
 * report methods. Callers assign the public delegate fields, which a subclass invokes when the
 * gateway asks to execute, stop or check a license, or reports an error.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Velrirex.Robot.ConsoleAPI.Belretec.DTO;
using Velrirex.Robot.Service.Abstractions.ConsoleProxy.Dto;
using Microsoft.Extensions.Logging;

namespace Velrirex.Robot.ConsoleAPI.Belretec
{
    abstract class BaseBelretecRobot : IBelretecRobot
    {
        public Func<ExecuteMessage, CancellationToken, Task> OnExecute;

        public Func<CancellationToken, Task> OnStop;

        public EventHandler<ErrorEventArg> OnError;

        /// <summary>
        /// Receives the license text and returns whether it is accepted; BelretecRobot stores that
        /// result as its licensed flag.
        /// </summary>
        public Func<string, CancellationToken, Task<bool>> OnCheckLicense;

        public abstract Task Heartbeat();

        public abstract Task ReportFinish(string runInstanceId, RunInstanceResultStatus result, int? errorCode);

        public abstract Task ReportLogs(string runInstanceId, System.Collections.Generic.List<LogModel> logs);

        public abstract Task ReportVideo(string runInstanceId, string videoPath);

        public abstract Task ReportStart(ReportJobStartDto dto);
    }
}
