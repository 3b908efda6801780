/*
 * Keeps one WebSocket connection from a robot to a gateway and exchanges JSON messages over it.
 * Each time the socket opens, the robot registers with a supplier code and an MD5-based secret and
 * starts a 30-second heartbeat loop. The gateway can then send execute, stop, sendlicense or error
 * actions, which OnMessage routes to the delegates set on the base class. The robot counts as
 * connected only while the socket runs and a license check has succeeded, and a disconnect clears
 * that flag. The report methods pass messages to the client's Send and log any exception instead
 * of throwing it.
 */
using Velrirex.Robot.ConsoleAPI.Belretec.DTO;
using Velrirex.Robot.Service.Abstractions.ConsoleProxy.Dto;
using Newtonsoft.Json;
using SharedResources;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.WebSockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Websocket.Client;

namespace Velrirex.Robot.ConsoleAPI.Belretec
{
    internal class BelretecRobot : BaseBelretecRobot
    {
        private static readonly VelrirexLogger _logger = VelrirexLogger.GetLogger<BelretecRobot>();

        /// <summary>
        /// Set from the result of OnCheckLicense and cleared on every disconnect; it gates
        /// IsConnected and so every heartbeat.
        /// </summary>
        private bool _isLicensed;

        private readonly Uri _websocketUri;

        private readonly WebsocketClient _client;

        private readonly string _registerCode;

        private readonly string _registerKey;

        /// <summary>
        /// Belongs to the newest heartbeat loop; each new connection cancels the previous source,
        /// so an earlier loop ends at its next check.
        /// </summary>
        private CancellationTokenSource _heartbeatSource;

        /// <summary>
        /// True only when the socket runs and a license has been accepted. Reading it while running
        /// but unlicensed writes an info log each time, and each heartbeat reads it.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                var status = _client?.IsRunning ?? false;
                if (status && !_isLicensed)
                {
                    _logger.Info("connected but not licensed");
                }
                return status && _isLicensed;
            }
        }

        public string Id { get; private set; }

        public BelretecRobot(string url, string robotId, string registerCode, string registerKey)
        {
            Id = robotId;
            var u = new Uri(url.Replace("http://", "ws://").Replace("https://", "wss://"));
            _websocketUri = new Uri(u, robotId);
            _registerCode = registerCode;
            _registerKey = registerKey;
            _client = new WebsocketClient(_websocketUri, (Func<ClientWebSocket>)null);
            // The client does not reconnect on its own: a refused register would be sent again at
            // once. BelretecConsole's heartbeat reconnects, and stops with Unbind.
            _client.IsReconnectionEnabled = false;
            _client.MessageReceived.Subscribe(msg => OnMessage(msg));
            _client.DisconnectionHappened.Subscribe(d => OnDisconnect(d));
            // In Websocket.Client, ReconnectionHappened also fires for the first successful start,
            // so OnOpened registers on the initial connect as well as on later ones.
            _client.ReconnectionHappened.Subscribe(r => OnOpened(_client, EventArgs.Empty));
        }

        private void OnOpened(object sender, EventArgs e)
        {
            _logger.Info("[gw]connected");

            // The secret is the uppercase hex MD5 of code, newline, key; for example code "A" and
            // key "B" hash the three-character string "A\nB".
            var str = md5(_registerCode + "\n" + _registerKey);
            var body = new RegisterMessage()
            {
                SupplierCode = _registerCode,
                SupplierSecret = str
            };
            _client.Send(new BaseMessage(body).ToString());
            // Not awaited, so OnOpened returns once the loop reaches its first delay. The robot is
            // not licensed yet at this point, so that first heartbeat is skipped.
            StartHeartbeat();
        }

        private void OnDisconnect(DisconnectionInfo info)
        {
            _logger.Warning("disconnect, code: {0}, reason: {1}", info.CloseStatus, info.CloseStatusDescription);
            // Losing the socket drops the license, so IsConnected stays false until the gateway
            // sends a license that passes the check again.
            SetLicensed(false);
        }

        internal void SetLicensed(bool isLicensed)
        {
            _isLicensed = isLicensed;
        }

        /// <summary>
        /// Returns at once if the client already runs. Otherwise StartOrFail throws when the socket
        /// cannot open, and the error is logged with the URI and rethrown to the caller.
        /// </summary>
        public async Task Connect()
        {
            try
            {
                var status = _client?.IsRunning ?? false;
                if (status) { _logger.Debug("already connected, won't retry"); return; }
                if (_client != null) { await _client.StartOrFail(); }
            }
            catch
            {
                _logger.Error($"uri:{_websocketUri} connect failed");
                throw;
            }
        }

        public async Task Stop(string reason = null)
        {
            // StopOrFail lets a failed close throw to the caller, unlike the report methods, which
            // only log their errors.
            await _client.StopOrFail(WebSocketCloseStatus.NormalClosure, reason ?? "client stop");
        }

        private async Task StartHeartbeat()
        {
            // Cancels an earlier loop before starting a new one. The old loop notices only after
            // its current delay, up to 30 seconds later, because Task.Delay is not given the
            // token.
            if (_heartbeatSource != null)
            {
                if (!_heartbeatSource.IsCancellationRequested)
                {
                    _heartbeatSource.Cancel();
                }
            }

            _heartbeatSource = new CancellationTokenSource();
            var ct = _heartbeatSource.Token;
            // Nothing in this class cancels the newest source, so the loop keeps running through
            // disconnects and only skips sends while IsConnected is false.
            while (!ct.IsCancellationRequested) 
            {
                await Heartbeat();
                await Task.Delay(TimeSpan.FromSeconds(30));
            }
        }

        public override Task Heartbeat()
        {
            // Skips with a warning both when the socket is down and when it is up but unlicensed.
            if (!IsConnected)
            {
                _logger.Warning("[gw]skip a heartbeat because disconnected");
                return Task.CompletedTask;
            }

            try
            {
                _logger.Debug("[gw]heartbeat triggered");
                // Carries CurrentRunInstanceId, which is null when no run has been set or
                // ReportFinish has cleared it.
                _client.Send(new BaseMessage(new HeartbeatMessage()
                {
                    RunInstanceId = CurrentRunInstanceId
                }).ToString());
            }
            catch (Exception e)
            {
                _logger.Error(e, "[gw]heartbeat error");
            }
            return Task.CompletedTask;
        }

        public override Task ReportLogs(string runInstanceId, List<LogModel> logs)
        {
            // A null or empty list sends nothing.
            if (logs == null || !logs.Any()) { return Task.CompletedTask; }

            try
            {
                _logger.Debug("[gw]report logs");
                _client.Send(new BaseMessage(new ReportLogsMessage()
                {
                    RunInstanceId = runInstanceId,
                    Logs = logs
                }).ToString());
            }
            catch (Exception e)
            {
                _logger.Error(e, "[gw]report logs error");
            }
            return Task.CompletedTask;
        }

        public override Task ReportVideo(string runInstanceId, string videoId)
        {
            try
            {
                _logger.Debug("[gw]report video");
                _client.Send(new BaseMessage(new ReportVideoMessage()
                {
                    RunInstanceId = runInstanceId,
                    VideoId = videoId
                }).ToString());
            }
            catch (Exception e)
            {
                _logger.Error(e, "[gw]report video error");
            }
            return Task.CompletedTask;
        }

        public override Task ReportStart(ReportJobStartDto dto)
        {
            try
            {
                _logger.Debug("[gw]report start");
                _client.Send(new BaseMessage(new ReportStartMessage()
                {
                    Arguments = dto.Arguments?.Select(p => new ReportStartMessage.PackageVersionArgument() { Name = p.Name, DefaultValue = p.Value, Type = p.Type })?.ToList(),
                    ModifiedAt = new DateTimeOffset(dto.JobStartTime.ToUniversalTime()),
                    StartedAtUTC = new DateTimeOffset(dto.JobStartTime.ToUniversalTime()),
                    Id = dto.JobId,
                    JobId = dto.SourceJobId,
                    ModifiedBy = Guid.TryParse(dto.User?.Id, out var g) ? g : (Guid?)null,
                    ModifiedByName = dto.User?.UserName,
                    Name = dto.Name,
                    PackageName = dto.PackageName ?? dto.Name,
                    PackageVersion = dto.PackageVersion,
                    JobStartedBy = dto.TaskSchedulerName
                }).ToString());
            }
            catch (Exception e)
            {
                _logger.Error(e, "[gw]report start error");
            }
            return Task.CompletedTask;
        }

        public override Task ReportFinish(string runInstanceId, RunInstanceResultStatus result, int? errorCode)
        {
            try
            {
                _logger.Debug("[gw]report result");
                // Clears the current run only when the finished run is that run, so later
                // heartbeats stop naming it; finishing any other id leaves it set.
                if (CurrentRunInstanceId == runInstanceId) { CurrentRunInstanceId = null; }
                // A null errorCode is sent as 0.
                _client.Send(new BaseMessage(new ReportFinishMessage()
                {
                    RunInstanceId = runInstanceId,
                    Status = result,
                    ErrorCode = errorCode ?? 0
                }).ToString());
            }
            catch (Exception e)
            {
                _logger.Error(e, "[gw]report result error");
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Has a public setter; the only write in this class is the clear in ReportFinish.
        /// </summary>
        public string CurrentRunInstanceId { get; set; }

        /// <summary>
        /// Each frame must be a BaseMessage whose Body is itself a JSON string, so the body is
        /// parsed a second time into the type its action names. Any exception, malformed JSON
        /// included, is logged and the frame is dropped.
        /// </summary>
        private void OnMessage(ResponseMessage msg)
        {
            try
            {
                string text = msg.Text;
                if (string.IsNullOrWhiteSpace(text)) { _logger.Debug("[gw]received empty message"); return; }
                _logger.Debug("[gw]received message:" + text);
                var message = JsonConvert.DeserializeObject<BaseMessage>(text);
                // Actions are matched case-insensitively; a missing action becomes null and falls
                // to the default branch.
                switch (message.Action?.ToLower())
                {
                    case "execute":
                        if (message.IsBodyEmpty())
                        {
                            _logger.Error("[gw]execute message with empty body");
                            return;
                        }
                        var body = JsonConvert.DeserializeObject<ExecuteMessage>(message.Body);
                        if (OnExecute == null)
                        {
                            _logger.Error("[gw]OnExecute missing");
                            return;
                        }

                        // The returned task is not awaited, so the run proceeds while later frames
                        // are handled; errors the task raises after it returns are not caught
                        // here.
                        OnExecute(body, CancellationToken.None);
                        break;
                    case "stop":
                        if (OnStop == null)
                        {
                            _logger.Error("[gw]OnStop missing");
                            return;
                        }

                        OnStop(CancellationToken.None);
                        break;
                    case "sendlicense":
                        if (message.IsBodyEmpty())
                        {
                            _logger.Error("[gw]sendlicense message with empty body");
                            return;
                        }
                        var licenseBody = JsonConvert.DeserializeObject<ReceiveLicenseMessage>(message.Body);
                        if (OnCheckLicense == null)
                        {
                            _logger.Fatal("[gw]OnCheckLicense missing");
                            return;
                        }
                        // 授权操作
                        var t = OnCheckLicense(licenseBody.LicenseContent, CancellationToken.None);
                        // The licensed flag changes only after the check completes; a check that
                        // fails with an exception leaves the flag as it was.
                        t.ContinueWith(async p =>
                        {
                            var status = await t;
                            SetLicensed(status);
                        });
                        break;
                    case "error":
                        // With an empty body the handler is still called, with code 0 and an empty
                        // message.
                        int errorCode = 0;
                        string errorMessage = "";
                        if (message.IsBodyEmpty())
                        {
                            _logger.Warn("[gw]error message with empty body");
                        }
                        else
                        {
                            var errormsg = JsonConvert.DeserializeObject<ErrorMessage>(message.Body);
                            errorCode = errormsg.ErrorCode;
                            errorMessage = errormsg.Message;
                        }

                        if (OnError == null)
                        {
                            _logger.Error("[gw]OnError missing");
                            return;
                        }
                        OnError(this, new ErrorEventArg()
                        {
                            ErrorCode = errorCode,
                            Message = errorMessage
                        });
                        break;
                    default:
                        _logger.Error("[gw]received unknown action: {0}", message.Action);
                        break;
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, "[gw]OnMessage error");
            }
        }

        /// <summary>
        /// Hashes the UTF-8 bytes and formats the 16-byte digest as 32 uppercase hex characters.
        /// </summary>
        private static string md5(string str)
        {
            var bytes = Encoding.UTF8.GetBytes(str);
            using (var md5 = MD5.Create())
            {
                var md5bytes = md5.ComputeHash(bytes);
                var stringBuilder = new StringBuilder();
                foreach (var b in md5bytes)
                {
                    stringBuilder.Append(b.ToString("X2"));
                }
                return stringBuilder.ToString();
            }
        }
    }
}
