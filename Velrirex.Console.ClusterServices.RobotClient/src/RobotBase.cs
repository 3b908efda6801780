/*
 * Abstract robot client base where subclasses handle server-issued commands and the base runs a
 * background heartbeat. StartHeartbeat ends any earlier loop and starts Heartbeat, which waits for
 * the current interval or a manual trigger and then calls SyncStatusAsync. SyncStatusAsync fills
 * the shared heartbeatRequest with hardware and session data and sends it through
 * RobotCallback.ReportStatusAsync. It then copies the reply into the public properties and raises
 * events for changed values. The Set/Clear methods only change heartbeatRequest, so their values
 * go out with the next report. RobotCallback must be set before a heartbeat fires, or each report
 * fails and is logged by the loop.
 */
namespace Velrirex.Console.ClusterServices.RobotClient;

using Velrirex.Console.ClusterServices.RobotClient.Model;
using Velrirex.Console.ClusterServices.RobotService.DTO.Request;
using Velrirex.Console.ClusterServices.RobotService.DTO.Response;
using Velrirex.Console.ClusterServices.RobotService.Enums;

using Microsoft.Extensions.Logging;

using Newtonsoft.Json;

using RobotServices.Sdk.Interface;
using RobotServices.Sdk.Interface.DTO.Request;
using RobotServices.Sdk.Interface.Interface;

using System;
using System.Threading;
using System.Threading.Tasks;

public abstract class RobotBase : IRobot
{
	/// <summary>
	/// One mutable request reused for every heartbeat; fields set by the setter methods persist
	/// across reports until overwritten, and IsJustStarted stays true until the first successful
	/// report.
	/// </summary>
	private readonly RobotHeartbeatRequest heartbeatRequest = new()
	{
		IsInteractiveRunInstance = false,
		RunInstanceId = null,
		IsJustStarted = true,
		Sku = null,
		ManagedStatus = RobotManagedStatus.NA,
		IsUpgrading = false
	};

	/// <summary>
	/// Completed by TriggerHeartbeat to end the current wait early; the loop swaps in a fresh
	/// source once it has fired so later triggers still work.
	/// </summary>
	private TaskCompletionSource<int> heartbeatTrigger = new();
	/// <summary>
	/// Starts as an uncancelled source so StopHeartbeat can run before any heartbeat was started.
	/// </summary>
	private CancellationTokenSource heartbeatTokenSource = new();

	public delegate HeartbeatHardwareResource SetHardwareResourceProcedure();

	protected RobotBase() { }

	public IRobotCallback RobotCallback { get; set; }

	public abstract Task DisconnectAsync(RobotDisconnectRequestDTO req, CancellationToken token);

	public abstract Task StartRunInstanceAsync(StartRunInstanceRequestDTO runInstance, CancellationToken token);

	public abstract Task StopRunInstanceAsync(StopRunInstanceRequestDTO req, CancellationToken token);

	public abstract Task StopRunInstanceSync(StopRunInstanceSyncRequestDTO req, CancellationToken token);

	public ILogger Logger { get; set; }

	public abstract Task ServerException(int errorCode, string errorMessage, CancellationToken token);

	public abstract Task PrepareRemoteDesktopAsync(PrepareRemoteDesktopRequestDTO startRemoteDesktopRequest, CancellationToken token);

	public abstract Task PrepareRealTimeLogUploadingAsync(Guid runInstanceId, CancellationToken token);

	public abstract Task UpgradeAsync(CancellationToken token);

	public Guid? RunInstanceId { get; set; }

	public abstract Task PauseRunInstanceAsync(PauseRunInstanceRequestDTO req, CancellationToken token);

	public abstract Task PauseRunInstanceSync(PauseRunInstanceSyncRequestDTO req, CancellationToken token);

	public abstract Task ResumeRunInstanceAsync(ResumeRunInstanceRequestDTO req, CancellationToken token);

	public abstract Task ResumeRunInstanceSync(ResumeRunInstanceSyncRequestDTO req, CancellationToken token);

	public abstract Task NotifyRobotRefreshAsync(NotifyRobotRefreshRequestDTO req, CancellationToken token);

	public abstract Task SyncConfigurationAsync(SyncConfigurationRequestDTO req, CancellationToken token);

	public abstract Task QueryJobLogsAsync(Guid queryId, QueryRunInstanceLogRequestDTO req, CancellationToken token);

	public RobotManagedStatus ConsoleManagement { get; private set; }

	internal string InternalApiVersion { get; set; }

	internal string InternalConsolePackagesRefreshKey { get; set; }

	/// <summary>
	/// Null when no reply has set the version yet or the text does not parse.
	/// </summary>
	public Version ApiVersion => Version.TryParse(this.InternalApiVersion, out Version tmp) ? tmp : null;

	public DateTime? LastHeartbeatTime { get; internal set; }

	public int HeartbeatIntervalSeconds { get; private set; }

	public event EventHandler<ServerSkuChangedEventArgs> ServerSkuChanged;

	public event EventHandler<string> ConsolePackagesRefreshKeyChanged;

	public event EventHandler ResyncConfigurationReceived;

	public SetHardwareResourceProcedure Procedure { get; set; }

	public Func<Task<RobotClientSessionState>> GetClientSessionState { get; set; }

	/// <summary>
	/// Sets the just started sign again, so that the next heartbeat reports the robot as just started.
	/// </summary>
	public void ResetJustStarted()
	{
		this.heartbeatRequest.IsJustStarted = true;
	}

	/// <summary>
	/// Triggers an extra heartbeat immediately, in addition to the regular interval.
	/// 
	/// Warning: if the heartbeat interval is 0, is not guaranteed to be evaluated next time.
	/// </summary>
	public void TriggerHeartbeat()
	{
		// TrySetResult is a no-op on an already completed source, so several triggers before the
		// loop wakes collapse into one extra heartbeat.
		_ = this.heartbeatTrigger.TrySetResult(0);
	}

	/// <summary>
	/// Set the runinstance id in the heartbeat request
	/// </summary>
	/// <param name="runInstanceId"></param>
	public void SetRunInstanceId(Guid? runInstanceId, bool isInteractive)
	{
		this.heartbeatRequest.IsInteractiveRunInstance = isInteractive;
		this.heartbeatRequest.RunInstanceId = runInstanceId;
	}

	public void SetConfigurationInfo(string configId, DateTimeOffset lastUpdateConfigTimeUTC)
	{
		this.heartbeatRequest.ConfigInfo = new HeartbeatConfigModel
		{
			ConfigId = configId,
			LastUpdatedTimeUTC = lastUpdateConfigTimeUTC
		};
	}

	public void SetManagedStatus(RobotManagedStatus managedStatus)
	{
		this.heartbeatRequest.ManagedStatus = managedStatus;
	}

	public void SetIsUpgrading(bool isUpgrading)
	{
		this.heartbeatRequest.IsUpgrading = isUpgrading;
	}

	/// <summary>
	/// Zero (before the first reply, or when the server sends 0) gives 60; otherwise double the
	/// interval, e.g. 30 gives 60.
	/// </summary>
	public int RestartIntervalSeconds => (this.HeartbeatIntervalSeconds == 0) ? 60 : (this.HeartbeatIntervalSeconds * 2);

	public void ClearClientLicensedSku()
	{
		this.heartbeatRequest.Sku = null;
	}

	public void SetClientLicensedSku(string sku)
	{
		this.heartbeatRequest.Sku = sku;
	}

	public string ServerLicensedSku { get; internal set; }

	public string RobotName { get; internal set; }

	public Guid DepartmentId { get; internal set; }

	public Guid CompanyId { get; internal set; }

	public int? MessageSizeLimit { get; internal set; }

	public void StartHeartbeat(CancellationToken token)
	{
		this.StopHeartbeat(); // make sure there's no duplicated heartbeat
		this.HeartbeatIntervalSeconds = 0; //need to call the heartbeat immediately
		// Linked so that either the caller's token or a later StopHeartbeat ends the loop.
		this.heartbeatTokenSource = CancellationTokenSource.CreateLinkedTokenSource(token);
		// Fire and forget: the loop is not awaited and catches its own exceptions.
		_ = Task.Run(() =>
		{
			return this.Heartbeat(this.heartbeatTokenSource.Token);
		});
	}

	public void StopHeartbeat()
	{
		try
		{
			// A source already cancelled, by an earlier stop or through the linked caller token,
			// is left alone, so repeated stops return here instead of cancelling a disposed
			// source.
			if (this.heartbeatTokenSource.IsCancellationRequested)
			{
				return;
			}
			this.heartbeatTokenSource?.Cancel();
			this.heartbeatTokenSource?.Dispose();
			this.Logger?.LogInformation("stop heart beat success");
		}
		catch (Exception ex)
		{
			// Failures are only logged, never rethrown to the caller.
			this.Logger?.LogError(ex, "StopHeartbeat error.");
		}
	}

	/// <summary>
	/// Only requests a heartbeat; the returned task completes before the report is sent.
	/// </summary>
	public Task PingAsync(CancellationToken token)
	{
		this.TriggerHeartbeat();
		return Task.CompletedTask;
	}

	private async Task Heartbeat(CancellationToken token)
	{
		this.Logger?.LogInformation("start heart beat");
		while (!token.IsCancellationRequested)
		{
			try
			{
				// The trigger task is read before waiting so a trigger set during the wait is
				// seen; with an interval of 0 the delay finishes at once, so the first pass
				// reports immediately. WhenAny does not throw when the delay is cancelled, hence
				// the token check below.
				var trigger = this.heartbeatTrigger.Task;
				_ = await Task.WhenAny(Task.Delay(TimeSpan.FromSeconds(this.HeartbeatIntervalSeconds), token), trigger);

				if (trigger.IsCompleted)
				{
					this.heartbeatTrigger = new();
				}

				if (token.IsCancellationRequested)
				{
					break;
				}

				this.Logger?.LogDebug("trigger heartbeat");
				await this.SyncStatusAsync(token);
			}
			catch (OperationCanceledException)
			{

			}
			catch (Exception ex)
			{
				// A failure before any reply set a non-zero interval falls back to 30 seconds so
				// the loop does not retry with no delay; after that, failures retry at the
				// server's interval.
				if (this.HeartbeatIntervalSeconds == 0)
				{
					this.HeartbeatIntervalSeconds = 30;
				}

				this.Logger?.LogError(ex, "Error happened when reporting status.");
			}
		}
		this.Logger?.LogInformation("the heart beat stopped");
	}

	private async Task SyncStatusAsync(CancellationToken token)
	{
		if (this.Procedure != null)
		{
			// A null result leaves the previous HardwareStatusPoint in the request, so the last
			// sample is sent again.
			var resources = this.Procedure();
			if (resources != null)
			{
				this.heartbeatRequest.HardwareStatusPoint = new()
				{
					ReportTime = DateTimeOffset.UtcNow,
					CPU = resources.CpuPercent,
					IO_Write = resources.Io_write,
					IO_Read = resources.Io_read,
					Memory = resources.MemoryPercent,
					Network_Up = resources.Network_up,
					Network_Down = resources.Network_down,
					MemoryUsageDetails = resources.MemoryUsageDetail,
					HardwareDiskTotalUsageDetails = resources.HardwareDiskTotalUsageDetails
				};
			}
		}

		if (this.GetClientSessionState != null)
		{
			// Skipped when no delegate is set, keeping whatever state was sent before.
			this.heartbeatRequest.ClientSessionState = await this.GetClientSessionState();
		}

		this.HeartbeatRequestLog(this.heartbeatRequest);

		var heartbeatResponse = await this.RobotCallback.ReportStatusAsync(this.heartbeatRequest);

		this.HeartbeatResponseLog(heartbeatResponse);

		//update the internal property
		this.LastHeartbeatTime = DateTime.Now;
		// The server controls the wait before the next report; a reply of 0 makes the next wait
		// zero-length.
		this.HeartbeatIntervalSeconds = heartbeatResponse.ReportIntervalSeconds;
		this.RobotName = heartbeatResponse.RobotName;
		this.DepartmentId = heartbeatResponse.DepartmentId;
		this.CompanyId = heartbeatResponse.CompanyId;
		this.ConsoleManagement = heartbeatResponse.ConsoleManagement;
		this.InternalApiVersion = heartbeatResponse.ApiVersion;
		// A null key from the server keeps the last known key, and the event fires only when the
		// value actually changes.
		if (heartbeatResponse.ConsolePackagesRefreshKey != null &&
			!String.Equals(heartbeatResponse.ConsolePackagesRefreshKey, this.InternalConsolePackagesRefreshKey))
		{
			this.InternalConsolePackagesRefreshKey = heartbeatResponse.ConsolePackagesRefreshKey;
			this.ConsolePackagesRefreshKeyChanged?.Invoke(this, heartbeatResponse.ConsolePackagesRefreshKey);
		}

		var serverSkuBefore = this.ServerLicensedSku;
		// String != compares values; ServerLicensedSku starts null, so the first reply with a
		// non-null SKU raises the event with OldSku null.
		if (serverSkuBefore != heartbeatResponse.ServerSku)
		{
			this.ServerLicensedSku = heartbeatResponse.ServerSku;
			this.ServerSkuChanged?.Invoke(this, new ServerSkuChangedEventArgs(serverSkuBefore, this.ServerLicensedSku));
		}

		//clear the justStarted flag after heartbeat, 
		this.heartbeatRequest.IsJustStarted = false;

		// Raised after all reply fields are copied, so handlers see the updated properties.
		if (heartbeatResponse.NeedResyncConfig)
		{
			this.ResyncConfigurationReceived?.Invoke(this, new EventArgs());
		}
	}

	private void HeartbeatRequestLog(RobotHeartbeatRequest request)
	{
		if (!this.IsEnableTraceLog())
		{
			return;
		}

		this.Logger?.LogTrace("heartbeat request:{0}", JsonConvert.SerializeObject(request));
	}

	private void HeartbeatResponseLog(RobotHeartbeatReply response)
	{
		if (!this.IsEnableTraceLog())
		{
			return;
		}
		this.Logger?.LogTrace("heartbeat response:{0}", JsonConvert.SerializeObject(response));
	}

	/// <summary>
	/// False with no logger, so requests and replies are serialised only when trace logging is on.
	/// </summary>
	private bool IsEnableTraceLog() => this.Logger?.IsEnabled(LogLevel.Trace) ?? false;
}
