/*
 * Connects a robot to its server hub over SignalR and carries calls both ways: named server
 * invocations go to the wrapped robot, and the robot's reports and queries go out as hub
 * invocations that await a typed reply. The connection is built in the constructor, and again when
 * a failed start falls back to long polling. Event handlers kept in private fields are attached
 * again to each new connection. A client-credentials token is cached for the access token provider
 * until its refresh time and is cleared on each start and stop. StartAsync links the caller's
 * token into one source that also drives the robot heartbeat, and StopAsync cancels that source
 * first.
 */
using Velrirex.Console.ClusterServices.ExecutionService.Abstractions.V1.Entity;
using Velrirex.Console.ClusterServices.PackageService;
using Velrirex.Console.ClusterServices.RobotClient.Model;
using Velrirex.Console.ClusterServices.RobotService;
using Velrirex.Console.ClusterServices.RobotService.Enums;
using Velrirex.Console.ClusterServices.RobotService.V1.DTO.Request;
using Velrirex.Console.ClusterServices.RobotService.V1.Entity;
using Velrirex.Console.ClusterServices.StorageService;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.Http.Connections.Client;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using IRobotCallback = RobotServices.Sdk.Interface.V1.Interface.IRobotCallback;

namespace Velrirex.Console.ClusterServices.RobotClient.V1
{
    /// <summary>
    /// Serves as the robot's outgoing callback and as its SignalR transport. Create it, subscribe
    /// to its events, then call StartAsync; StopAsync or DisposeAsync end the session.
    /// </summary>
    public class SignalRBasedRobotClient : IRobotClient, IRobotCallback, IAsyncDisposable
    {
        private readonly RobotClientOptions options;
        private readonly RobotBase robot;
        private readonly Action<ILoggingBuilder> logConfigurer;

        /// <summary>
        /// Replaced by InitHubConnection on a transport fallback, so code should reach the
        /// connection through this field and not hold an older instance.
        /// </summary>
        private HubConnection _connection;
        /// <summary>
        /// Copies of the handlers added through the public events. InitHubConnection attaches them
        /// to each newly built connection, so subscribers keep getting events after a rebuild.
        /// </summary>
        private Func<Exception, Task> _closedHandlers;
        private Func<string, Task> _reconnectedHandlers;
        private Func<Exception, Task> _reconnectingHandlers;
        /// <summary>
        /// Cached token response. Null means the next GetAccessTokenAsync call requests a new
        /// token.
        /// </summary>
        private AccessTokenResult _accessTokenResult;
        private HttpTransportType _httpTransportType;
        /// <summary>
        /// The caller's token from the last StartAsync. The restart logic delays on it and passes
        /// it to StartAsync again.
        /// </summary>
        private CancellationToken baseToken;

        /// <summary>
        /// 基础的 连接和重连的 令牌
        /// </summary>
        private CancellationTokenSource baseTokenLinkedSource;

        private int startRetryinterval = 30;

        /// <summary>
        /// The robot must not be null, because the constructor sets its RobotCallback to this
        /// client; that is how the robot's reports reach the hub. The connection is built here so
        /// that events can be subscribed before StartAsync.
        /// </summary>
        public SignalRBasedRobotClient(RobotClientOptions options, RobotBase robot, Action<ILoggingBuilder> logConfigurer = null)
        {
            this.options = options;
            this.robot = robot;
            this.Logger = this.robot?.Logger;
            this.logConfigurer = logConfigurer;
            this.robot.RobotCallback = this;
            InitHubConnection(options);
        }

        public ILogger Logger { get; set; }

        /// <summary>
        /// 客户端与 robotHub 请求异常
        /// </summary>
        public event Func<RobotHubException, Task> ClientException;

        /// <summary>
        /// 连接关闭
        /// </summary>
        public event Func<Exception, Task> Closed
        {
            // Each accessor updates both the stored copy and the current connection. An add
            // followed by a rebuild still reaches the new connection through the copy.
            add { _closedHandlers += value; _connection.Closed += value; }
            remove { _closedHandlers -= value; _connection.Closed -= value; }
        }

        /// <summary>
        /// 重连成功
        /// </summary>
        public event Func<string, Task> Reconnected
        {
            add { _reconnectedHandlers += value; _connection.Reconnected += value; }
            remove { _reconnectedHandlers -= value; _connection.Reconnected -= value; }
        }

        /// <summary>
        /// 重连
        /// </summary>
        public event Func<Exception, Task> Reconnecting
        {
            add { _reconnectingHandlers += value; _connection.Reconnecting += value; }
            remove { _reconnectingHandlers -= value; _connection.Reconnecting -= value; }
        }

        /// <summary>
        /// Reads the state of the current connection, which after a transport fallback is the
        /// rebuilt one.
        /// </summary>
        public HubConnectionState State => _connection.State;

        /// <summary>
        /// 初始化 hubConnection 对象
        /// </summary>
        /// <param name="options"></param>
        /// <param name="transportType"></param>
        private void InitHubConnection(RobotClientOptions options, HttpTransportType? transportType = null)
        {
            // The optional transport wins over the configured one; StartAsync passes LongPolling
            // here when it falls back.
            _httpTransportType = transportType ?? options.TransportType;
            var builder = new HubConnectionBuilder()
                .WithAutomaticReconnect()
                .WithUrl(_httpTransportType == HttpTransportType.LongPolling ? (this.options.RobotServerUrl + this.options.LongPollingUrlSuffix) : this.options.RobotServerUrl, o =>
                {
                    o.Transports = _httpTransportType;
                    o.Headers.Add("ClientId", "robot");
                    // The connection calls this provider whenever it needs a token.
                    // GetAccessTokenAsync returns the cached token until its refresh time.
                    o.AccessTokenProvider = () =>
                    {
                        return GetAccessTokenAsync();
                    };
                });
            if (logConfigurer != null)
            {
                builder.ConfigureLogging(logConfigurer);
            }

            _connection = builder.Build();
            // Attaches handlers that were subscribed before this rebuild. On the first build from
            // the constructor all three fields are still null.
            if (_closedHandlers != null) _connection.Closed += _closedHandlers;
            if (_reconnectedHandlers != null) _connection.Reconnected += _reconnectedHandlers;
            if (_reconnectingHandlers != null) _connection.Reconnecting += _reconnectingHandlers;

            // Each hub method name maps to the robot method of the same name. The handler is
            // synchronous and waits for the robot's task to finish before it returns.
            _connection.On<RunInstance, CancellationToken>("StartRunInstanceAsync", (instance, t) =>
            {
                robot.StartRunInstanceAsync(instance, t).GetAwaiter().GetResult();
            });
            _connection.On<CancellationToken>("StopRunInstanceAsync", (t) =>
            {
                robot.StopRunInstanceAsync(t).GetAwaiter().GetResult();
            });
            _connection.On<CancellationToken>("PingAsync", (t) =>
            {
                robot.PingAsync(t).GetAwaiter().GetResult();
            });
            _connection.On<int, string, CancellationToken>("ServerException", (errorCode, errorMessage, t) =>
            {
                robot.ServerException(errorCode, errorMessage, t).GetAwaiter().GetResult();
            });
        }

        /// <summary>
        /// Fetches a token when none is cached or the refresh time has passed. For example, a token
        /// cached with NextRefreshTime 10:55 is still returned at 10:54 and replaced at 10:55. A
        /// failed fetch throws from InitAccessTokenAsync.
        /// </summary>
        public async Task<string> GetAccessTokenAsync()
        {
            if (_accessTokenResult == null || _accessTokenResult?.NextRefreshTime <= DateTimeOffset.UtcNow)
            {
                await InitAccessTokenAsync();
            }
            return _accessTokenResult?.AccessToken;
        }

        /// <summary>
        /// Clearing the cache makes the next provider call request a new token rather than reuse
        /// one from an earlier session.
        /// </summary>
        private void ReleaseAccessToken()
        {
            this._accessTokenResult = null;
        }

        #region 身份验证

        /// <summary>
        /// 向身份验证您请求token
        /// </summary>
        /// <returns></returns>
        /// <exception cref="RobotHubException"></exception>
        private async Task InitAccessTokenAsync()
        {
            var url = this.options.AuthenticationUrl;
            // Sends the client id, secret, grant type and scope as a form post to the
            // authentication URL.
            var client = new HttpClient();

            var tokenResult = await client.PostAsync(url, new FormUrlEncodedContent(new Dictionary<string, string>
            {
                { "client_id", this.options.ClientId },
                { "client_secret", this.options.ClientSecret },
                { "grant_type", "client_credentials" },
                { "scope", "apigateway" }
            }));

            // The body is read before the status check so that the error branches below can parse
            // it and include it in the exception.
            var tokenResultStr = await tokenResult.Content.ReadAsStringAsync();

            try
            {
                tokenResult.EnsureSuccessStatusCode();
            }
            catch (Exception ex)
            {
                RobotHubException exception = new RobotHubException();
                // Server-side failures (status 500 and up) are reported as CallTokenServerFailed
                // without parsing the body.
                if ((int)tokenResult.StatusCode >= 500)
                {
                    exception = new RobotHubException(RobotHubExceptionCode.CallTokenServerFailed, ex);
                }
                else
                {
                    try
                    {
                        // Other failures are read as an OAuth error body; its error field selects
                        // the exception code below.
                        var errorResult = JsonConvert.DeserializeObject<OAuthException>(tokenResultStr);

                        // Each known OAuth error sets a specific code on the exception created
                        // above and keeps the raw body as the message. An unrecognised error value
                        // becomes OAuthUnknownError.
                        if (tokenResult.StatusCode == System.Net.HttpStatusCode.BadRequest || errorResult != null)
                        {
                            switch (errorResult.Error)
                            {
                                case "invalid_request":
                                    exception.ErrorCode = RobotHubExceptionCode.OAuthInvalidRequest;
                                    exception.ErrorMessage = tokenResultStr;
                                    break;

                                case "invalid_client":
                                    exception.ErrorCode = RobotHubExceptionCode.OAuthInvalidClient;
                                    exception.ErrorMessage = tokenResultStr;
                                    break;

                                case "invalid_grant":
                                    exception.ErrorCode = RobotHubExceptionCode.OAuthInvalidGrant;
                                    exception.ErrorMessage = tokenResultStr;

                                    break;

                                case "unauthorized_client":
                                    exception.ErrorCode = RobotHubExceptionCode.OAuthUnauthorizedClient;
                                    exception.ErrorMessage = tokenResultStr;
                                    break;

                                case "unsupported_grant_type":
                                    exception.ErrorCode = RobotHubExceptionCode.OAuthUnsupportedGrantType;
                                    exception.ErrorMessage = tokenResultStr;
                                    break;

                                case "invalid_scope":
                                    exception.ErrorCode = RobotHubExceptionCode.OAuthInvalidScope;
                                    exception.ErrorMessage = tokenResultStr;
                                    break;

                                case "invalid_target":
                                    exception.ErrorCode = RobotHubExceptionCode.OAuthInvalidTarget;
                                    exception.ErrorMessage = tokenResultStr;
                                    break;

                                default:
                                    exception = new RobotHubException(RobotHubExceptionCode.OAuthUnknownError, new Exception(tokenResultStr, ex));
                                    break;
                            }
                        }
                        else
                        {
                            // A non-400 response whose body parses to null is treated as a token
                            // server failure.
                            exception = new RobotHubException(RobotHubExceptionCode.CallTokenServerFailed, new Exception(tokenResultStr, ex));
                        }
                    }
                    catch
                    {
                        // If the body cannot be read as an error object, the parse failure is
                        // logged against the original HTTP exception and the outcome falls back to
                        // CallTokenServerFailed.
                        this.Logger?.LogError(ex, "Failed to deserialize the error message.");
                        exception = new RobotHubException(RobotHubExceptionCode.CallTokenServerFailed, new Exception(tokenResultStr, ex));
                    }
                }

                // Subscribers to ClientException hear of the failure before it is logged and
                // thrown to the caller.
                this.ClientException?.Invoke(exception);

                this.Logger?.LogError(exception, "get token error.");

                throw exception;
            }

            // Only a success status reaches this point; the body is then cached as the current
            // token.
            this.ParseTokenString(tokenResultStr);
        }

        /// <summary>
        /// 解析并配置认证令牌
        /// </summary>
        /// <param name="tokenJsonString"></param>
        /// <exception cref="RobotHubException"></exception>
        private void ParseTokenString(string tokenJsonString)
        {
            try
            {
                _accessTokenResult = JsonConvert.DeserializeObject<AccessTokenResult>(tokenJsonString);
            }
            catch (Exception ex)
            {
                this.Logger?.LogError(ex, "Failed to deserialize the token response body.");
            }

            // Schedules the refresh five minutes before expiry, or at expiry when the lifetime is
            // under 300 seconds. For example, ExpiresIn 3600 gives a refresh 3300 seconds from
            // now, and ExpiresIn 120 gives 120 seconds. This overwrites any next_refresh_time read
            // from the body.
            this._accessTokenResult.NextRefreshTime = DateTimeOffset.UtcNow.AddSeconds(_accessTokenResult.ExpiresIn < 300 ? _accessTokenResult.ExpiresIn : (_accessTokenResult.ExpiresIn - 300));
        }

        #endregion 身份验证

        public async Task StartAsync(CancellationToken token)
        {
            try
            {
                this.Logger?.LogInformation("start to connect");
                // Stored so the restart logic can start again under the same caller token.
                this.baseToken = token;

                // The linked source cancels when the caller's token does, and StopAsync can cancel
                // it alone. Both the connect and the heartbeat run on it.
                baseTokenLinkedSource = CancellationTokenSource.CreateLinkedTokenSource(baseToken);

                // Clears the cached token so that each start authenticates anew.
                ReleaseAccessToken();
                await _connection.StartAsync(baseTokenLinkedSource.Token);

                this.Logger?.LogInformation("connect success");

                // The heartbeat starts only after a successful connect and stops when the linked
                // source is cancelled.
                this.robot.StartHeartbeat(baseTokenLinkedSource.Token);

                this.Logger?.LogInformation("start heart beat success");
            }
            catch (AggregateException agg)
            {
                /// 长轮询不支持 start 错误时重试的异常
                if (agg.InnerException is TransportFailedException tfEx && tfEx.Message.Contains("not supported"))
                {
                    // Falls back only once: if long polling itself is unsupported, the start fails
                    // with LongPollingFailed and does not retry again.
                    if (this._httpTransportType == HttpTransportType.LongPolling)
                    {
                        throw new RobotHubException(RobotHubExceptionCode.LongPollingFailed, agg);
                    }
                    // Rebuilds the connection on long polling, re-attaching the stored handlers,
                    // then repeats the whole start under the same caller token.
                    this.InitHubConnection(this.options, HttpTransportType.LongPolling);
                    await StartAsync(token);
                }
                else
                {
                    // Any other aggregate failure is wrapped as UnknowError.
                    throw new RobotHubException(RobotHubExceptionCode.UnknowError, agg);
                }
            }
            catch (Exception ex) when (!(ex is RobotHubException))
            {
                // RobotHubException from the fallback path passes through unchanged, and every
                // other exception is wrapped as UnknowError.
                throw new RobotHubException(RobotHubExceptionCode.UnknowError, ex);
            }
        }

        /// <summary>
        /// 手动停止
        /// </summary>
        /// <returns></returns>
        public async Task StopAsync()
        {
            this.Logger?.LogInformation("start to stop the connection");

            // Cancelling before the stop marks it as manual, which the Closed restart handler
            // checks so that it does not reconnect. The cancel also ends the heartbeat.
            baseTokenLinkedSource?.Cancel();
            baseTokenLinkedSource?.Dispose();
            ReleaseAccessToken();

            await _connection.StopAsync();

            this.Logger?.LogInformation("stop the connection success");
        }

        /// <summary>
        /// Subscribes a handler through the Closed event, so it is kept in the stored copy and
        /// survives connection rebuilds.
        /// </summary>
        private void InitClosedRestart()
        {
            Closed += async err =>
            {
                try
                {
                    // 手动停止，退出方法
                    if (baseTokenLinkedSource.IsCancellationRequested)
                    {
                        Logger?.LogInformation("closed event is invoked, but the token is cancelled");
                        return;
                    }

                    // The next start fetches a new token, and the heartbeat is stopped until that
                    // start succeeds.
                    ReleaseAccessToken();
                    robot.StopHeartbeat();

                    this.Logger?.LogDebug("begin restart.");

                    // 可能更行连接信息，所以不继续使用 手动执行重连，而是使用 start 再重连
                    // 只有服务端手动断开 或者 连接21次重连失败后会进入这个方法
                    await Task.Delay(TimeSpan.FromSeconds(robot.RestartIntervalSeconds), baseToken);

                    // Checks both tokens again, because a manual stop or caller cancellation may
                    // arrive during the delay.
                    if (!baseToken.IsCancellationRequested && !baseTokenLinkedSource.IsCancellationRequested)
                    {
                        await StartAsync(baseToken);
                    }
                    else
                    {
                        Logger?.LogInformation("reconnection has not begun, the token is cancelled after the restart delay.");
                    }
                }
                catch (OperationCanceledException)
                {
                    // A cancellation during the delay ends the restart quietly; other failures are
                    // logged and not rethrown.
                    Logger?.LogInformation("restart cancel.");
                }
                catch (Exception ex)
                {
                    this.Logger?.LogError(ex, "restart error.");
                }
            };
        }

        /// <summary>
        /// 释放
        /// </summary>
        /// <returns></returns>
        public async ValueTask DisposeAsync()
        {
            // Disposes only the hub connection; the linked token source is released by StopAsync.
            await _connection.DisposeAsync();
        }

        #region 向服务端发送数据

        public Task<RobotReply> ReportCompletionAsync(RunInstanceResult completionResult)
        {
            return _connection.InvokeAsync<RobotReply>("ReportCompletionAsync", completionResult);
        }

        public Task<RobotReply> ReportLogAsync(RunInstanceLogEntry logEntry)
        {
            return this._connection.InvokeAsync<RobotReply>("ReportLogAsync", logEntry);
        }

        public Task<RobotReply> BulkReportLogsAsync(IList<RunInstanceLogEntry> logs)
        {
            // Null or empty batches are answered locally with RequestParameterIsNotCorrect and are
            // not sent to the hub.
            if (logs == null || logs.Count == 0)
            {
                return Task.FromResult(new RobotReply { ErrorCode = (int)RobotHubExceptionCode.RequestParameterIsNotCorrect, ErrorMessage = "logs can not be null." });
            }
            // Batches over 100 entries are also answered locally. A batch of 150 gets this error
            // reply and no entry is sent.
            if (logs.Count > 100) return Task.FromResult(new RobotReply { ErrorCode = (int)RobotHubExceptionCode.RequestParameterIsNotCorrect, ErrorMessage = "The maximum number of log counts is 100" });
            // Messages longer than 500 characters are shortened in place on the caller's entries.
            // A 600-character message is sent as its first 500.
            foreach (RunInstanceLogEntry item in logs)
            {
                if (item.Message.Length > 500)
                    item.Message = item.Message.Substring(0, 500);
            }

            // Each report and query below invokes the hub method of the same name with the given
            // arguments and awaits the server's typed reply.
            return this._connection.InvokeAsync<RobotReply>("BulkReportLogsAsync", logs);
        }

        public Task<RobotReply> ReportProgressAsync(RunInstanceProgressResult progressResult)
        {
            return _connection.InvokeAsync<RobotReply>("ReportProgressAsync", progressResult);
        }

        public Task<RobotHeartbeatReply> ReportStatusAsync(RobotHeartbeatRequest heartbeatRequest)
        {
            return _connection.InvokeAsync<RobotHeartbeatReply>("ReportStatusAsync", heartbeatRequest);
        }

        public Task<UploadSasUri> GetFileUploadUriAsync(string fileName, Guid runInstanceId)
        {
            return _connection.InvokeAsync<UploadSasUri>("GetFileUploadUriAsync", fileName, runInstanceId);
        }

        /// <summary>
        /// 分块上传获取链接
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="fileSize">kb</param>
        /// <returns></returns>
        public Task<MultiUploadSasUri> GetUploadUriAsync(string fileName, long fileSize, Guid runInstanceId)
        {
            return _connection.InvokeAsync<MultiUploadSasUri>("GetUploadUriAsync", fileName, fileSize, runInstanceId);
        }

        public Task<GetPackageVersionDownloadUrlResponseDTO> GetPackageVersionDownloadUriAsync(Guid packageId, Guid versionId)
        {
            return _connection.InvokeAsync<GetPackageVersionDownloadUrlResponseDTO>("GetPackageVersionDownloadUriAsync", packageId, versionId);
        }

        public Task<QueryPackageVersionResponseDTO> GetPackageVersionsAsync(Guid packageId, QueryPackageVersionRequestDTO request)
        {
            return _connection.InvokeAsync<QueryPackageVersionResponseDTO>("GetPackageVersionsAsync", packageId, request);
        }

        public Task<QueryPackageResponseDTO> GetPackagesAsync(QueryPackageRequestDTO request)
        {
            return _connection.InvokeAsync<QueryPackageResponseDTO>("GetPackagesAsync", request);
        }

        public Task<GetPackageVersionDownloadUrlResponseDTO> PackageVersionDownloadUriAsync(Guid packageId, Guid versionId, Guid resourceGroupId)
        {
            return _connection.InvokeAsync<GetPackageVersionDownloadUrlResponseDTO>("PackageVersionDownloadUriAsync", packageId, versionId, resourceGroupId);
        }

        public Task<QueryPackageVersionResponseDTO> PackageVersionsAsync(Guid packageId, QueryPackageVersionRequestDTO request, Guid resourceGroupId)
        {
            return _connection.InvokeAsync<QueryPackageVersionResponseDTO>("PackageVersionsAsync", packageId, request, resourceGroupId);
        }

        public Task<QueryPackageResponseDTO> PackagesAsync(QueryPackageRequestDTO request, Guid resourceGroupId)
        {
            return _connection.InvokeAsync<QueryPackageResponseDTO>("PackagesAsync", request, resourceGroupId);
        }

        public Task<RobotReply> ReportUserAsync(ReportUserRequestDTO request)
        {
            return this._connection.InvokeAsync<RobotReply>("ReportUserAsync", request);
        }

        /// <summary>
        /// asp.net 核心请求令牌返回结构
        /// </summary>
        private class AccessTokenResult
        {
            /// <summary>
            /// Fields of the token response. ParseTokenString reads expires_in to compute
            /// NextRefreshTime.
            /// </summary>
            [JsonProperty("access_token")]
            public string AccessToken { get; set; }

            [JsonProperty("expires_in")]
            public int ExpiresIn { get; set; }

            [JsonProperty("token_type")]
            public string TokenType { get; set; }

            [JsonProperty("scope")]
            public string Scope { get; set; }

            /// <summary>
            /// 与过期更新时间 = expire_in - 300 5分钟，单位 秒
            /// </summary>
            [JsonProperty("next_refresh_time")]
            public DateTimeOffset NextRefreshTime { get; set; }
        }

        /// <summary>
        /// 错误结果
        /// </summary>
        private class OAuthException
        {
            /// <summary>
            /// 验证返回代码
            /// https://tools.ietf.org/html/rfc6749#section-5.2 invalid_request 无效的请求
            /// <para>invalid_client 无效的客户端 ，客户端 id 或秘钥 不正确</para>
            /// <para>invalid_grant 错误的授权</para>
            /// <para>unauthorized_client 未授权的客户端</para>
            /// <para>unsupported_grant_type 不支持的授权类型</para>
            /// <para>invalid_scope 无效的scope 范围</para>
            /// <para>invalid_target 无效的目标资源</para>
            /// </summary>
            public string Error { get; set; }
        }

        #endregion 向服务端发送数据
    }
}
