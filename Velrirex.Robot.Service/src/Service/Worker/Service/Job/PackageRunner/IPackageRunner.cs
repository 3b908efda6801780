/*
 * Contract for running a job's package: Init or Recovery binds it to a job, the Set methods
 * configure it, Run starts it asynchronously, and Pause, Resume, Stop and IsAlive control it.
 */
using Velrirex.Robot.Service.Abstractions.Controller.Client.Dto;
using Velrirex.Robot.Service.Abstractions.Entity;
using Velrirex.Robot.Service.Abstractions.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velrirex.Robot.Service.Worker.Service.Job.PackageRunner
{
    internal interface IPackageRunner
    {
        void Init(BaseInternalJob job);
        void Recovery(BaseInternalJob job);
        bool SetRunAsAdmin(bool? runAsAdmin);
        LogLevel SetDefaultLogLevel(LogLevel logLevel);
        string SetCulture(string culture);
        bool SetEnableErrorLogScreenshot(bool enableErrorLogScreen);
        ConsoleExecutionInfo SetConsoleExecutionInfo(ConsoleExecutionInfo consoleInfo);
        /// <summary>
        /// Turns the given arguments into a RunnerArgumentModel.
        /// </summary>
        RunnerArgumentModel SetArgument(IEnumerable<Argument> arguments, string tempLargeArgFileName);
        bool CheckHasConsoleDependency();
        void SetConsoleDependency(List<ConsoleMarketModel> deps);
        void SetupOldVideoRecord(string videoFilePath);
        /// <summary>
        /// Completes with process details for the executor.
        /// </summary>
        Task<ExecutorProcessInfo> Run();
        void Pause();
        void Stop();
        void Resume();
        bool IsAlive();
    }
}
