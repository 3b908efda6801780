/*
 * Runs a background heartbeat loop for a robot. The loop sends one shared request object through
 * RobotCallback.ReportStatusAsync and copies the reply's interval, name, IDs, management status
 * and server SKU into properties. The setters change that request in place, so each setter shapes
 * the next report, and TriggerHeartbeat or PingAsync forces an early report. StartHeartbeat needs
 * RobotCallback to be assigned first; it stops any running loop and starts a new one linked to the
 * caller's token. ServerSkuChanged is raised whenever a reply carries a different server SKU.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Velrirex.Console.ClusterServices.RobotService.V1.Entity;
using Microsoft.Extensions.Logging;
using RobotServices.Sdk.Interface.V1.Interface;
using Velrirex.Console.ClusterServices.ExecutionService.Abstractions.V1.Entity;

namespace Velrirex.Console.ClusterServices.RobotClient.V1
{
    /// <inheritdoc cref="RobotServices.Sdk.Interface.V1.Interface.IRobot" />
    public abstract class RobotBase : IRobot
    {
        /// <inheritdoc cref="RobotServices.Sdk.Interface.V1.Interface.IRobot.RobotCallback" />
        public IRobotCallback RobotCallback { get; set; }

        /// <summary>
        /// Reused for every report, so the next heartbeat sends the latest values from the setters.
        /// IsJustStarted starts true and SyncStatusAsync clears it only after a report succeeds.
        /// </summary>
        private readonly RobotHeartbeatRequest heartbeatRequest = new RobotHeartbeatRequest()
        {
            IsInteractiveRunInstance = false,
            RunInstanceId = null,
            IsJustStarted = true,
            Sku = null,
            ManagedStatus = default
        };

        /// <summary>
        /// Seconds to wait between reports. At 0 the wait is zero, so the first report goes out at
        /// once; each successful reply sets a new value.
        /// </summary>
        private int heartbeatIntervalSeconds = 0;

        /// <summary>
        /// Completing this wakes the loop before the delay ends. The loop swaps in a fresh source
        /// after it fires, so one trigger wakes only one wait.
        /// </summary>
        private TaskCompletionSource<int> heartbeatTrigger = new TaskCompletionSource<int>();

        private CancellationTokenSource heartbeatTokenSource = new CancellationTokenSource();
        public ILogger Logger { get; set; }


        /// <inheritdoc cref="RobotServices.Sdk.Interface.V1.Interface.IRobot.StartRunInstanceAsync" />
        public abstract Task StartRunInstanceAsync(RunInstance runInstance, CancellationToken token);

        /// <inheritdoc cref="RobotServices.Sdk.Interface.V1.Interface.IRobot.StopRunInstanceAsync" />
        public abstract Task StopRunInstanceAsync(CancellationToken token);

        /// <inheritdoc cref="RobotServices.Sdk.Interface.V1.Interface.IRobot.ServerException" />
        public abstract Task ServerException(int errorCode, string errorMessage, CancellationToken token);
        public Guid? RunInstanceId { get; set; }
        public RobotManagedStatus ConsoleManagement { get; private set; }
        public event EventHandler<ServerSkuChangedEventArgs> ServerSkuChanged;

        public void ResetJustStarted()
        {
            heartbeatRequest.IsJustStarted = true;
        }

        public void TriggerHeartbeat()
        {
            // Because TrySetResult is used, several triggers before the loop consumes one collapse
            // into a single early report.
            heartbeatTrigger.TrySetResult(0);
        }

        public void SetRunInstanceId(Guid? runInstanceId, bool isInteractive)
        {
            this.heartbeatRequest.IsInteractiveRunInstance = isInteractive;
            this.heartbeatRequest.RunInstanceId = runInstanceId;
        }

        public void SetManagedStatus(RobotManagedStatus managedStatus)
        {
            heartbeatRequest.ManagedStatus = managedStatus;
        }

        public int RestartIntervalSeconds
        {
            // Twice the learned interval, or 60 while none is known; for example, a reply interval
            // of 45 gives 90.
            get => this.heartbeatIntervalSeconds == 0 ? 2 * 30 : 2 * this.heartbeatIntervalSeconds;
        }

        public void ClearClientLicensedSku()
        {
            heartbeatRequest.Sku = null;
        }

        public void SetClientLicensedSku(string sku)
        {
            heartbeatRequest.Sku = sku;
        }

        public string ServerLicensedSku { get; private set; }

        public string RobotName { get; private set; }

        public Guid ResourceGroupId { get; private set; }
        public Guid TenantId { get; private set; }

        public void StartHeartbeat(CancellationToken token)
        {
            StopHeartbeat();
            // Resetting to 0 makes the new loop report immediately instead of waiting out an old
            // interval.
            heartbeatIntervalSeconds = 0;
            heartbeatTokenSource = CancellationTokenSource.CreateLinkedTokenSource(token);
            Task.Run(() => Heartbeat(heartbeatTokenSource.Token));
        }

        public void StopHeartbeat()
        {
            try
            {
                // An already cancelled source returns early, so calling StopHeartbeat twice does
                // not cancel or dispose the source again.
                if (heartbeatTokenSource.IsCancellationRequested)
                {
                    return;
                }

                heartbeatTokenSource?.Cancel();
                heartbeatTokenSource?.Dispose();
                Logger?.LogInformation($"stop heart beat success");
            }
            catch (Exception e)
            {
                Logger?.LogError(e, $"StopHeartbeat error.");
            }
        }

        public Task PingAsync(CancellationToken token)
        {
            TriggerHeartbeat();
            return Task.CompletedTask;
        }

        private async Task Heartbeat(CancellationToken token)
        {
            Logger?.LogInformation($"start heart beat");
            while (!token.IsCancellationRequested)
            {
                try
                {
                    var trigger = this.heartbeatTrigger.Task;
                    // Waits for the interval delay, a trigger, or cancellation; cancellation ends
                    // the delay task and so also ends the wait.
                    await Task.WhenAny(Task.Delay(TimeSpan.FromSeconds(this.heartbeatIntervalSeconds), token), trigger);
                    // Tests the task captured before the wait, so a new source is installed only
                    // when this wait's trigger has fired.
                    if (trigger.IsCompleted)
                    {
                        this.heartbeatTrigger = new TaskCompletionSource<int>();
                    }

                    if (token.IsCancellationRequested)
                    {
                        break;
                    }

                    Logger?.LogDebug($"trigger heartbeat");
                    await SyncStatusAsync(token);
                }
                catch (OperationCanceledException)
                {
                    // ignored
                }
                catch (Exception e)
                {
                    // If a failure happens before any interval is known, the loop would retry with
                    // zero delay without pause; 30 seconds is used instead.
                    if (this.heartbeatIntervalSeconds == 0)
                    {
                        this.heartbeatIntervalSeconds = 30;
                    }

                    Logger?.LogError(e, $"Error happened when reporting status.");
                }

                if (token.IsCancellationRequested)
                {
                    break;
                }
            }

            Logger?.LogInformation($"the heart beat stopped");
        }

        private async Task SyncStatusAsync(CancellationToken token)
        {
            var heartbeatReply = await this.RobotCallback.ReportStatusAsync(heartbeatRequest);
            this.heartbeatIntervalSeconds = heartbeatReply.ReportIntervalSeconds;
            RobotName = heartbeatReply.RobotName;
            ResourceGroupId = heartbeatReply.ResourceGroupId;
            TenantId = heartbeatReply.TenantId;
            ConsoleManagement = heartbeatReply.ConsoleManagement;
            var oldSku = this.ServerLicensedSku;
            // On the first reply that has a SKU, the event reports the old value as null.
            if (oldSku != heartbeatReply.ServerSku)
            {
                ServerLicensedSku = heartbeatReply.ServerSku;
                ServerSkuChanged?.Invoke(this, new ServerSkuChangedEventArgs(oldSku, ServerLicensedSku));
            }

            // Cleared only after ReportStatusAsync succeeds, so a failed first report is retried
            // with IsJustStarted still true.
            heartbeatRequest.IsJustStarted = false;
        }
    }
}
