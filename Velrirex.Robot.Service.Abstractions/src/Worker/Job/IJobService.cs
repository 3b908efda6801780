using System;
using System.Collections.Generic;
using Velrirex.Robot.Service.Abstractions.CommonDto;
using Velrirex.Robot.Service.Abstractions.Controller.Client.Interface;
using Velrirex.Robot.Service.Abstractions.Entity;
using Velrirex.Robot.Service.Abstractions.Model;
using Velrirex.Robot.Service.Abstractions.Service.Dto;
using Velrirex.Robot.Service.Abstractions.Worker.Job.Dto;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Velrirex.Robot.Service.Abstractions.Worker.Job
{
	/// <summary>
	/// In-memory job registry and lifecycle: add, remove, status, abort, pause, logs and lifecycle
	/// events.
	/// </summary>
	public interface IJobService : IService
	{
		/// <summary>
		/// Receives a resolver function rather than a controller instance, so the caller is
		/// resolved when the function is invoked.
		/// </summary>
		void Start(Func<IClientControllerCaller> resolver);
		/// <summary>
		/// updateDb defaults to false, so a status change is not persisted unless the caller asks.
		/// </summary>
		void SetJobStatus(BaseInternalJob job, JobStatus jobStatus,bool updateDb = false);
		void CheckExecutorExitCompletely(BaseInternalJob job);
		/// <summary>
		/// Add and Remove return bool, so callers can tell whether the collection changed.
		/// </summary>
		bool Remove(BaseInternalJob job);
		void AbortAll(string reason);
		void Abort(string jobId, string? abortReason = null, string? abortBy = null);
		Task BatchCancel(BatchCancelJobRequest req, string abortReason = null, string abortBy = null);
		bool Add(BaseInternalJob job);
		void AddFailedJob(BaseInternalJob failedJob, Exception failedException, DateTime? startTime = null);
		/// <summary>
		/// getPersisted defaults to false. The result is nullable for unknown ids.
		/// </summary>
		BaseInternalJob? Get(string jobId,bool getPersisted = false);
		BaseInternalJob? GetCurrentJob();
		/// <summary>
		/// 获取当前正在运行的作业列表
		/// </summary>
		/// <returns></returns>
		ReadOnlyCollection<BaseInternalJob> GetRunningList();
		/// <summary>
		/// With a null predicate, this asks whether any job exists at all.
		/// </summary>
		bool Any(Func<BaseInternalJob, bool>? predicate = null);
		bool AnyJobToPickup();
		bool AnyRunningJob();
		void SetJobExecuteResult(string jobId, JobExecuteResult result);
		JobOutputResult? GetJobOutputResult(string jobId);
		void Pause(string jobId);
		void Resume(string jobId);
		/// <summary>
		/// Every filter is optional. Null maxLineCount, skipCount or type applies no limit, skip or
		/// type filter.
		/// </summary>
		List<string> GetJobLogs(string jobId, int? maxLineCount = null, int? skipCount = null, LogType? type = null);
		void WriteJobLog(BaseInternalJob job, LogLevel level, string logContent);
		void WriteJobLog(BaseInternalJob job, JobLog log);
		void WriteJobLog(string jobId, LogLevel level, string logContent);
		void ReportJobPausedToConsole(BaseInternalJob job);//判断是否需要上报到Console
		void ReportJobResumedToConsole(BaseInternalJob job);//判断是否需要上报到Console
		void ReportExecutingStatus(ReportModel reportModel);
		void ReportJobStepResult(string jobId, JobStepResultDto result);
		/// <summary>
		/// trigger when job preparing, this time db may not persisted
		/// </summary>

		event Action<BaseInternalJob> OnJobPreparingEvent;
		/// <summary>
		/// trigger when job running
		/// </summary>

		event Action<BaseInternalJob> OnJobRunningEvent;
		/// <summary>
		/// trigger when run job exception, but job prepared
		/// </summary>
		event Action<BaseInternalJob, Exception> OnRunJobExceptionEvent;
		/// <summary>
		/// trigger when run job success
		/// </summary>
		event Action<BaseInternalJob> OnRunJobCompletingEvent;

		/// <summary>
		/// Raised after OnRunJobCompletingEvent. Put work that needs the finished state here.
		/// </summary>
		event Action<BaseInternalJob> OnRunJobCompletedEvent;
		/// <summary>
		/// trigger when run job won't be executed in some specific case
		/// </summary>
		event Action<BaseInternalJob> OnRunJobFinallyEvent;

		/// <summary>
		/// job status changed,call query function if property already set
		/// </summary>
		event Action<BaseInternalJob,JobStatus,JobStatus> OnJobStatusChangedEvent;
	}
}
