/*
 * Declares the request-facing operations of a robot service that is generic over a worker type.
 * Most members take one request object and return a DTO, a list, a string or nothing. They cover
 * local and console packages, Windows users, user configuration, versioning, binding, licensing,
 * shortcuts and job control. Start is kept apart from construction, as its own comment explains.
 * The three ProcessRequest overloads pair a UserRequestBase with a delegate over TWorker, in
 * async-with-result, async and synchronous forms, so a caller can hand in work to be run against a
 * worker.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velrirex.Robot.Service.Abstractions.Model;
using Velrirex.Robot.Service.Abstractions.Entity;
using Velrirex.Robot.Service.Abstractions.Service.Dto;
using Velrirex.Robot.Service.Abstractions.Service.Config.Dto;
using Velrirex.Robot.Common;
using Velrirex.Robot.Service.Abstractions.Service.Scheduler.Dto;
using Velrirex.Robot.Service.Abstractions.Service.Scheduler;

namespace Velrirex.Robot.Service.Abstractions.Service.Interface
{
	/// <summary>
	/// TWorker has no constraint and appears only in the ProcessRequest delegates, so any type can
	/// stand as the worker without affecting the other members.
	/// </summary>
	public interface IRobotService<TWorker>
	{
		/// <summary>
		/// start service after instance
		/// We can not call service in instance cause some specific reason.
		/// Like router, anther service call(circular reference)...
		/// </summary>
		void Start();
		List<PackageDto> GetLocalPackages(GetLocalPackagesRequest req);
		/// <summary>
		/// run local specific package
		/// </summary>
		/// <param name="req"></param>
		/// <returns>jobId or error message</returns>
		string RunLocalPackage(RunLocalPackageRequest req);
		void ImportLocalPackage(ImportLocalPackageRequest req);
		List<WindowsUser> GetWindowsUsers();
		int GetLocalPackageVersionCount(GetLocalPackageVersionCountRequest req);
		List<PackageDto> GetLocalPackageVersions(GetLocalPackageVersionsRequest req);
		int GetLocalPackageCount(GetLocalPackageCountRequest req);
		RobotInfoDto GetRobotInfo(UserRequestBase req);
		void SaveUserConfig(SaveUserConfigRequest req);
		UserConfig GetUserConfig(GetUserConfigRequest req);
		void DelWindowsUser(DelWindowsUserRequest req);
		void AddWindowsUser(AddWindowsUserRequest req);
		Task<CheckVersionDto> CheckVersion(CheckVersionRequest req);
		Task<UpgradeDto> UpgradeAsync(UpgradeRequest req);
		void DeleteLocalPackageVersion(DeleteLocalPackageVersionRequest req);
		List<ConsolePackageVersionDto> GetConsolePackageVersions(GetConsolePackageVersionsRequest req);
		List<PackageDto> GetConsolePackages(GetConsolePackagesRequest req);
		void UnbindToConsole(UnbindToConsoleRequest req);
		void BindToConsole(BindToConsoleRequest req);
		string GetLocalPackageMaxVersion(GetLocalPackageMaxVersionRequest req);
		MonitorInitDto MonitorInit(MonitorInitRequest req);
		void MonitorHeartbeat(MonitorHeartbeatRequest req);
		void Activate(ActivateRequest req);
		ConsoleAgentResultDto RequestConsoleAgent(ConsoleAgentRequest request);
		string GetMachineCode(UserRequestBase req);
		License GetLicense(UserRequestBase req);
		Task<Shortcut> SaveShortcutAsync(SaveShortcutRequest req);
		Task<string> ExecuteShortcutAsync(ExecuteShortcutRequest req);
		Task<Shortcut> GetShortcutAsync(GetShortcutRequest req);
		List<JobRecord> GetJobRecords(GetJobRecordsRequest req);
		void StopJob(StopJobRequest req);
		/// <summary>
		/// RunLocalProject, RunMarketplacePackage, RunConsolePackage and RunDgsFile all return a
		/// string, like RunLocalPackage. Two of them take request types reached by a partial
		/// Worker.Job.Dto path rather than through a using directive.
		/// </summary>
		string RunLocalProject(RunProjectRequest req);
		string RunMarketplacePackage(Worker.Job.Dto.RunMarketplacePackageRequest req);
		string RunConsolePackage(RunConsolePackageRequest req);
		string RunDgsFile(Worker.Job.Dto.RunDgsFileRequest req);
		void ReportJobLog(ReportJobLogRequest req);
		void ReportJobStart(ReportJobStartRequest req);
		/// <summary>
		/// The result is a nullable JobStatus, so callers must handle null separately from every
		/// real status value.
		/// </summary>
		JobStatus? GetJobStatus(GetJobStatusRequest req);
		void ReportJobScreenshot(ReportJobScreenshotRequest req);
		JobOutputResult GetJobOutputResult(GetJobOutputResuleRequest req);
		void PauseJob(PauseJobRequest req);
		void ResumeJob(ResumeJobRequest req);
		List<string> GetJobLogs(GetJobLogsRequest req);
		Task Test(UserRequestBase req);
		/// <summary>
		/// Of the three ProcessRequest overloads, this one awaits the delegate and returns its T.
		/// The next one only awaits it, and the last runs an Action synchronously.
		/// </summary>
		Task<T> ProcessRequest<T>(UserRequestBase req, Func<TWorker, Task<T>> func);
		Task ProcessRequest(UserRequestBase req, Func<TWorker, Task> func);
		void ProcessRequest(UserRequestBase req, Action<TWorker> act);
	}
}
