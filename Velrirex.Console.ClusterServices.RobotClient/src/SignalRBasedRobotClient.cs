/*
 * Connects a robot to its hub server over SignalR and lets the server drive the robot while the
 * robot calls hub methods back. The constructor builds a HubConnection, which also wires server
 * messages to the matching robot methods. Calling StartAsync then fetches an OAuth
 * client-credentials token, connects and registers, and starts the robot heartbeat. Hub calls that
 * need a minimum server API version are checked against a map that is built once by reflection and
 * compared with the version the server reports at registration. StopAsync cancels the shared
 * linked token, which also ends the heartbeat.
 */
using Velrirex.Console.ClusterServices.ExecutionService;

using Velrirex.Console.ClusterServices.RobotService.DTO;
using Velrirex.Console.ClusterServices.RobotService.DTO.Request;
using Velrirex.Console.ClusterServices.RobotService.DTO.Response;
using Velrirex.Console.ClusterServices.RobotService.Enums;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.Http.Connections.Client;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using RobotServices.Sdk.Interface;
using RobotServices.Sdk.Interface.DTO.Request;
using RobotServices.Sdk.Interface.DTO.Response;
using RobotServices.Sdk.Interface.Interface;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Velrirex.Console.ClusterServices.RobotClient
{
    public partial class SignalRBasedRobotClient : IRobotClient, IAsyncDisposable, IRobotCallback
    {
        /// <summary>
        /// Replaced whenever InitHubConnection runs, so members always act on the most recently
        /// built connection.
        /// </summary>
        private HubConnection _connection;

        /// <summary>
        /// Cached token response, or null. A null value, or a passed NextRefreshTime, makes the
        /// next GetAccessTokenAsync request a new token.
        /// </summary>
        private AccessTokenResult _accessTokenResult;



        /// <summary>
        /// Sent both as a connection header and in the registration request.
        /// </summary>
        private const string SdkVersion = "1.10.2";

        private int startRetryinterval = 30;

        private readonly RobotClientOptions options;

        private readonly RobotBase robot;

        private readonly Action<ILoggingBuilder> logConfigurer;

        private HttpTransportType _httpTransportType;

        private CancellationToken baseToken;

        /// <summary>
        /// Linked to the caller's token, so StopAsync can cancel the connection and heartbeat
        /// without cancelling the caller's token; each StartAsync call replaces it.
        /// </summary>
        private CancellationTokenSource baseTokenLinkedSource;

        /// <summary>
        /// Stays at 1.0 until a registration response carries a version string that parses.
        /// </summary>
        protected Version ApiVersion { get; set; } = new Version("1.0");

        /// <summary>
        /// Run instance whose upload-logs flag is cached in isUploadLogsAfterCompleteEnabled.
        /// </summary>
        private Guid lastRunInstanceId = Guid.Empty;

        public SignalRBasedRobotClient(
          RobotClientOptions options,
          RobotBase robot,
          Action<ILoggingBuilder> logConfigurer = null)
        {
            this.options = options;
            this.robot = robot;
            // Logger is assigned before InitHubConnection so that its "connect with machine"
            // message can be written.
            this.Logger = this.robot?.Logger;
            this.logConfigurer = logConfigurer;
            if (robot != null)
                robot.RobotCallback = this;
            // The connection is built here rather than in StartAsync, because the event accessors
            // below dereference _connection as soon as a handler is added.
            this.InitHubConnection(options, null);
        }

        public ILogger Logger { get; set; }

        public event Func<RobotHubException, Task> ClientException;

        /// <summary>
        /// These events forward to the current _connection. Subscriptions are also kept here and
        /// attached again whenever the connection is rebuilt.
        /// </summary>
        public event Func<Exception, Task> Closed
        {
            add { this.closedHandlers += value; this._connection.Closed += value; }
            remove { this.closedHandlers -= value; this._connection.Closed -= value; }
        }

        public event Func<string, Task> Reconnected
        {
            add { this.reconnectedHandlers += value; this._connection.Reconnected += value; }
            remove { this.reconnectedHandlers -= value; this._connection.Reconnected -= value; }
        }

        public event Func<Exception, Task> Reconnecting
        {
            add { this.reconnectingHandlers += value; this._connection.Reconnecting += value; }
            remove { this.reconnectingHandlers -= value; this._connection.Reconnecting -= value; }
        }

        /// <summary>
        /// Multicast delegates: += and -= add or remove one handler, and the field becomes null
        /// once the last handler is removed, which InitHubConnection checks before attaching.
        /// </summary>
        private Func<Exception, Task> closedHandlers;

        private Func<string, Task> reconnectedHandlers;

        private Func<Exception, Task> reconnectingHandlers;

        public HubConnectionState State => this._connection.State;

        /// <summary>
        /// A transportType argument overrides the configured transport; StartAsync passes
        /// LongPolling when the server rejects the configured one.
        /// </summary>
        private void InitHubConnection(
          RobotClientOptions options,
          HttpTransportType? transportType = null)
        {
            this._httpTransportType = transportType ?? options.TransportType;
            this.MachineCode = options.MachineCode;
            if (Logger != null)
                this.Logger.LogInformation("connect with machine:{0}", MachineCode);

            // Giving WithAutomaticReconnect an empty delay list means the client makes no
            // reconnect attempt on its own, so a lost connection ends in Closed. Long polling
            // connects to the server URL with LongPollingUrlSuffix appended.
            IHubConnectionBuilder builder = new HubConnectionBuilder().WithAutomaticReconnect(new TimeSpan[0]).WithUrl(_httpTransportType == HttpTransportType.LongPolling ? this.options.RobotServerUrl + this.options.LongPollingUrlSuffix : this.options.RobotServerUrl, o =>
            {
                o.Transports = this._httpTransportType;
                o.Headers.Add("ClientId", "robot");
                o.Headers.Add("RobotId", options.ClientId);
                o.Headers.Add("MachineCode", this.MachineCode);
                o.Headers.Add("SdkVersion", SdkVersion);
                // SignalR calls this provider whenever it needs a token, so a cached token is
                // reused until its refresh time.
                o.AccessTokenProvider = () => this.GetAccessTokenAsync();
            });
            if (this.logConfigurer != null)
                builder.ConfigureLogging(this.logConfigurer);
            this._connection = builder.Build();
            if (this.closedHandlers != null)
                this._connection.Closed += this.closedHandlers;
            if (this.reconnectedHandlers != null)
                this._connection.Reconnected += this.reconnectedHandlers;
            if (this.reconnectingHandlers != null)
                this._connection.Reconnecting += this.reconnectingHandlers;

            // Every handler must be registered again on each new connection. In each handler the
            // trailing CancellationToken is read from the server's invocation arguments, like the
            // other parameters. Some handlers block until the robot's task finishes; others return
            // that task.
            this._connection.On<StartRunInstanceRequestDTO, CancellationToken>("StartRunInstanceAsync", (instance, t) => this.robot.StartRunInstanceAsync(instance, t).GetAwaiter().GetResult());
            this._connection.On<StopRunInstanceRequestDTO, CancellationToken>("StopRunInstanceAsync", (req, t) => this.robot.StopRunInstanceAsync(req, t).GetAwaiter().GetResult());
            this._connection.On<StopRunInstanceSyncRequestDTO, CancellationToken>("StopRunInstanceSync", (req, t) => this.robot.StopRunInstanceSync(req, t).GetAwaiter().GetResult());
            this._connection.On<PrepareRemoteDesktopRequestDTO, CancellationToken>("PrepareRemoteDesktopAsync", async (req, t) => await this.robot.PrepareRemoteDesktopAsync(req, t));
            this._connection.On<CancellationToken>("PingAsync", t => this.robot.PingAsync(t).GetAwaiter().GetResult());
            this._connection.On<int, string, CancellationToken>("ServerException", (errorCode, errorMessage, t) => this.robot.ServerException(errorCode, errorMessage, t).GetAwaiter().GetResult());
            this._connection.On<RobotDisconnectRequestDTO, CancellationToken>("DisconnectAsync", async (req, t) => await this.robot.DisconnectAsync(req, t));
            this._connection.On<CancellationToken>("UpgradeAsync", async t => await this.robot.UpgradeAsync(t));
            this._connection.On<Guid, CancellationToken>("PrepareRealTimeLogUploadingAsync", async (runInstanceId, t) => await this.robot.PrepareRealTimeLogUploadingAsync(runInstanceId, t));
            this._connection.On<PauseRunInstanceRequestDTO, CancellationToken>("PauseRunInstanceAsync", async (req, t) => await this.robot.PauseRunInstanceAsync(req, t));
            this._connection.On<PauseRunInstanceSyncRequestDTO, CancellationToken>("PauseRunInstanceSync", async (req, t) => await this.robot.PauseRunInstanceSync(req, t));
            this._connection.On<ResumeRunInstanceRequestDTO, CancellationToken>("ResumeRunInstanceAsync", async (req, t) => await this.robot.ResumeRunInstanceAsync(req, t));
            this._connection.On<ResumeRunInstanceSyncRequestDTO, CancellationToken>("ResumeRunInstanceSync", async (req, t) => await this.robot.ResumeRunInstanceSync(req, t));
            this._connection.On<NotifyRobotRefreshRequestDTO, CancellationToken>("NotifyRobotRefreshAsync", async (req, t) => await this.robot.NotifyRobotRefreshAsync(req, t));
            this._connection.On<SyncConfigurationRequestDTO, CancellationToken>("SyncConfigurationAsync", async (req, t) => await this.robot.SyncConfigurationAsync(req, t));
            this._connection.On<Guid, QueryRunInstanceLogRequestDTO, CancellationToken>("QueryJobLogsAsync", async (requestId, request, t) => await this.robot.QueryJobLogsAsync(requestId, request, t));
        }

        /// <summary>
        /// Example: a token fetched with expires_in 3600 is reused for 3300 seconds, after which
        /// the next call fetches a new one.
        /// </summary>
        public async Task<string> GetAccessTokenAsync()
        {
            // A token request that fails throws out of this method, so the connection attempt
            // fails with that RobotHubException.
            if (this._accessTokenResult == null || this._accessTokenResult.NextRefreshTime <= DateTimeOffset.UtcNow)
                await this.InitAccessTokenAsync();
            return this._accessTokenResult?.AccessToken;
        }

        private void ReleaseAccessToken() => this._accessTokenResult = null;

        /// <summary>
        /// Posts the client id and secret as a client-credentials grant. On success the body is
        /// parsed into _accessTokenResult; on failure the status and body are mapped to a
        /// RobotHubExceptionCode and thrown.
        /// </summary>
        private async Task InitAccessTokenAsync()
        {
            string authenticationUrl = this.options.AuthenticationUrl;
            HttpClient tokenClient = new HttpClient();
            HttpResponseMessage tokenResult = await tokenClient.PostAsync(authenticationUrl, new FormUrlEncodedContent(new Dictionary<string, string>()
            {
                {
                    "client_id",
                    this.options.ClientId
                },
                {
                    "client_secret",
                    this.options.ClientSecret
                },
                {
                    "grant_type",
                    "client_credentials"
                },
                {
                    "scope",
                    "apigateway"
                }
            }));
            // The body is read before the status check so it can be parsed as an OAuth error and
            // kept in the exception message.
            string tokenResponseBody = await tokenResult.Content.ReadAsStringAsync();
            try
            {
                tokenResult.EnsureSuccessStatusCode();
            }
            catch (Exception ex)
            {
                // Starts from a default exception; the known OAuth error cases set its code and
                // message in place, and the other branches replace it.
                RobotHubException e = new RobotHubException();
                // Any 5xx status is treated as a token server failure without looking at the body.
                if ((int)tokenResult.StatusCode >= 500)
                    e = new RobotHubException(RobotHubExceptionCode.TokenServerNetworkError, ex);
                else
                {
                    try
                    {
                        // Newtonsoft matches the "error" field to Error without regard to case.
                        // Example: a 401 with body {"error":"invalid_client"} yields
                        // TokenInvalidClient, and a 400 with an unrecognised error value yields
                        // TokenServerException.
                        SignalRBasedRobotClient.OAuthException oauthException = JsonConvert.DeserializeObject<SignalRBasedRobotClient.OAuthException>(tokenResponseBody);
                        if (tokenResult.StatusCode == HttpStatusCode.BadRequest || oauthException != null)
                        {
                            switch (oauthException.Error)
                            {
                                case "invalid_request":
                                    e.ErrorCode = RobotHubExceptionCode.TokenInvalidRequest;
                                    e.ErrorMessage = tokenResponseBody;
                                    break;
                                case "invalid_client":
                                    e.ErrorCode = RobotHubExceptionCode.TokenInvalidClient;
                                    e.ErrorMessage = tokenResponseBody;
                                    break;
                                case "invalid_grant":
                                    e.ErrorCode = RobotHubExceptionCode.TokenInvalidGrant;
                                    e.ErrorMessage = tokenResponseBody;
                                    break;
                                case "unauthorized_client":
                                    e.ErrorCode = RobotHubExceptionCode.TokenUnauthorizedClient;
                                    e.ErrorMessage = tokenResponseBody;
                                    break;
                                case "unsupported_grant_type":
                                    e.ErrorCode = RobotHubExceptionCode.TokenUnsupportedGrantType;
                                    e.ErrorMessage = tokenResponseBody;
                                    break;
                                case "invalid_scope":
                                    e.ErrorCode = RobotHubExceptionCode.TokenInvalidScope;
                                    e.ErrorMessage = tokenResponseBody;
                                    break;
                                case "invalid_target":
                                    e.ErrorCode = RobotHubExceptionCode.TokenInvalidTarget;
                                    e.ErrorMessage = tokenResponseBody;
                                    break;
                                default:
                                    e = new RobotHubException(RobotHubExceptionCode.TokenServerException, new Exception(tokenResponseBody, ex));
                                    break;
                            }
                        }
                        else
                            e = new RobotHubException(RobotHubExceptionCode.ClientError, new Exception(tokenResponseBody, ex));
                    }
                    catch
                    {
                        if (this.Logger != null)
                            this.Logger.LogError(ex, "Failed to deserialize the error message.");
                        // Any exception inside the parsing block, such as a body that is not JSON,
                        // ends as ClientError wrapping the body.
                        e = new RobotHubException(RobotHubExceptionCode.ClientError, new Exception(tokenResponseBody, ex));
                    }
                }
                // Subscribers hear of the failure before the throw; the returned task is not
                // awaited.
                this.ClientException?.Invoke(e);
                if (this.Logger != null)
                    this.Logger.LogError(e, "get token error.");
                throw e;
            }
            this.ParseTokenString(tokenResponseBody);
        }

        /// <summary>
        /// Parses the token JSON and sets NextRefreshTime itself; any next_refresh_time value in
        /// the body is overwritten.
        /// </summary>
        private void ParseTokenString(string tokenJsonString)
        {
            try
            {
                this._accessTokenResult = JsonConvert.DeserializeObject<SignalRBasedRobotClient.AccessTokenResult>(tokenJsonString);
            }
            catch (Exception ex)
            {
                if (this.Logger != null)
                    this.Logger.LogError(ex, "Failed to deserialize the token response body.");
            }
            // Refreshes 300 seconds before expiry when the token lives at least that long.
            // Example: 3600 gives 3300 seconds and 120 gives 120 seconds.
            this._accessTokenResult.NextRefreshTime = DateTimeOffset.UtcNow.AddSeconds(this._accessTokenResult.ExpiresIn < 300 ? this._accessTokenResult.ExpiresIn : this._accessTokenResult.ExpiresIn - 300);
        }

        protected string MachineCode { get; set; }

        /// <summary>
        /// Connect, then register, then start the heartbeat. The heartbeat starts only after a
        /// successful registration, and it gets the linked token so StopAsync can end it.
        /// </summary>
        public async Task StartAsync(RobotRegisterRequestDTO req, CancellationToken token)
        {
            try
            {
                // Cleared first so a failed attempt leaves no heartbeat time from an earlier
                // connection.
                this.robot.LastHeartbeatTime = null;
                if (this.Logger != null)
                    this.Logger.LogInformation("start to connect");
                this.baseToken = token;
                this.baseTokenLinkedSource = CancellationTokenSource.CreateLinkedTokenSource(this.baseToken);
                // Forces a new token for every start rather than reusing one from an earlier
                // session.
                this.ReleaseAccessToken();
                await this._connection.StartAsync(this.baseTokenLinkedSource.Token);
                req.MachineCode = this.MachineCode;
                req.SdkVersion = SignalRBasedRobotClient.SdkVersion;
                RobotRegisterResponseDTO response = await this.RobotRegisterAsync(req, token);
                if (!response.Success)
                {
                    RobotHubExceptionCode? errorCode = response.ErrorCode;
                    // The server's error code is used when it sends one; otherwise ClientError.
                    throw new RobotHubException(errorCode.HasValue ? errorCode.GetValueOrDefault() : RobotHubExceptionCode.ClientError);
                }
                this.robot.LastHeartbeatTime = DateTime.Now;
                this.robot.ServerLicensedSku = response.Sku;
                this.robot.RobotName = response.Name;
                this.robot.DepartmentId = response.DepartmentId;
                this.robot.CompanyId = response.CompanyId;
                this.robot.MessageSizeLimit = response.MaxMessageSize;
                this.robot.InternalApiVersion = response.ApiVersion;
                // An unparsable version keeps the current ApiVersion, so calls are checked against
                // the older value.
                this.ApiVersion = Version.TryParse(response.ApiVersion, out Version version) ? version : this.ApiVersion;
                if (this.Logger != null)
                    this.Logger.LogInformation("connect success");
                this.robot.StartHeartbeat(this.baseTokenLinkedSource.Token);
                if (this.Logger != null)
                    this.Logger.LogInformation("start heart beat success");
            }
            catch (AggregateException ex)
            {
                // A TransportFailedException whose message says the transport is not supported
                // triggers one fallback to long polling.
                TransportFailedException innerException = ex.InnerException as TransportFailedException;
                if (innerException != null && innerException.Message.Contains("not supported"))
                {
                    // If long polling itself is rejected, the error is thrown instead of retried,
                    // so the recursion below goes at most one level deep.
                    if (_httpTransportType == HttpTransportType.LongPolling)
                        throw new RobotHubException(RobotHubExceptionCode.ServerDoesNotSupportLongPolling, ex);

                    // This builds a new HubConnection. Handlers added earlier through Closed,
                    // Reconnected or Reconnecting are attached to the new connection as well.
                    this.InitHubConnection(this.options, HttpTransportType.LongPolling);
                    // The nested call sets up its own linked token source, access token and
                    // heartbeat.
                    await this.StartAsync(req, token);
                }
                else
                    throw new RobotHubException(RobotHubExceptionCode.ClientError, ex);
            }
            catch (HttpRequestException ex)
            {
                // Raised here when the token POST cannot reach the authentication server.
                throw new RobotHubException(RobotHubExceptionCode.TokenServerNetworkError, ex);
            }
            catch (Exception ex) when (!(ex is RobotHubException))
            {
                // RobotHubExceptions pass through unchanged; any other exception is wrapped as
                // ClientError.
                throw new RobotHubException(RobotHubExceptionCode.ClientError, ex);
            }
        }

        /// <summary>
        /// Cancelling the linked source stops the heartbeat and any pending start. The caller's own
        /// token is untouched, and a later StartAsync creates a new source.
        /// </summary>
        public async Task StopAsync()
        {
            if (this.Logger != null)
                this.Logger.LogInformation("start to stop the connection");

            this.baseTokenLinkedSource?.Cancel();
            this.baseTokenLinkedSource?.Dispose();
            // The token is dropped so a restart authenticates again.
            this.ReleaseAccessToken();
            await this._connection.StopAsync();
            if (this.Logger != null)
                this.Logger.LogInformation("stop the connection success");
        }

        public async ValueTask DisposeAsync() => await this._connection.DisposeAsync();

        /// <summary>
        /// Same test as CheckApiVersion, but it returns false where that method throws. A method
        /// with no version in the map counts as unsupported.
        /// </summary>
        private bool IsApiSupported(string methodName)
        {
            return ApiNameVersionMap.ContainsKey(methodName) && ApiVersion >= ApiNameVersionMap[methodName];
        }

        /// <summary>
        /// Expects the body to be a call to the InvokeAsync extension method. Its Arguments[0] is
        /// the connection and Arguments[1] is the constant hub method name, which is the key looked
        /// up in ApiNameVersionMap.
        /// </summary>
        private void CheckApiVersion(Expression expression)
        {
            string name = ((expression as MethodCallExpression)?.Arguments[1] as ConstantExpression).Value.ToString();
            if (ApiNameVersionMap.ContainsKey(name) && ApiVersion >= ApiNameVersionMap[name])
                return;
            // Example: if the map holds 2.0 for a name while the server reported 1.0, this throws
            // LowerThanMinimumRequiredApiVersion and nothing is sent.
            if (ApiNameVersionMap.ContainsKey(name))
                throw new RobotHubException(RobotHubExceptionCode.LowerThanMinimumRequiredApiVersion, string.Format("robot api version[{0}] is lower than require version[{1}", this.ApiVersion, ApiNameVersionMap[name]));
            // A name absent from the map is a client-side error, because every versioned callback
            // should carry an ApiVersionAttribute.
            this.Logger?.LogError("robot api[{0}] has no version", name);
            throw new RobotHubException(RobotHubExceptionCode.ClientError, "hub api version missing");
        }

        /// <summary>
        /// The version check runs before the expression is compiled and invoked, so a rejected call
        /// never reaches the server.
        /// </summary>
        public async Task VersionCheckAndCallApi(Expression<Func<Task>> callExpression, CancellationToken token = default(CancellationToken))
        {
            this.CheckApiVersion(callExpression.Body);
            await callExpression.Compile()();
        }

        public async Task<T> VersionCheckAndCallApi<T>(Expression<Func<Task<T>>> callExpression, CancellationToken token = default(CancellationToken))
        {
            this.CheckApiVersion(callExpression.Body);
            return await callExpression.Compile()();
        }

        /// <summary>
        /// Token response shape. ExpiresIn is the OAuth lifetime in seconds, and NextRefreshTime is
        /// set locally by ParseTokenString.
        /// </summary>
        private class AccessTokenResult
        {
            [JsonProperty("access_token")]
            public string AccessToken { get; set; }

            [JsonProperty("expires_in")]
            public int ExpiresIn { get; set; }

            [JsonProperty("token_type")]
            public string TokenType { get; set; }

            [JsonProperty("scope")]
            public string Scope { get; set; }

            [JsonProperty("next_refresh_time")]
            public DateTimeOffset NextRefreshTime { get; set; }
        }

        /// <summary>
        /// Holds only the OAuth "error" code used to choose the RobotHubExceptionCode.
        /// </summary>
        private class OAuthException
        {
            public string Error { get; set; }
        }

        /// <summary>
        /// Maps a hub method name to the lowest server API version that supports it. It is filled
        /// once, before first use of the class.
        /// </summary>
        private static readonly Dictionary<string, Version> ApiNameVersionMap;

        static SignalRBasedRobotClient()
        {
            SignalRBasedRobotClient.ApiNameVersionMap = new Dictionary<string, Version>();
            Type type = typeof(IRobotCallback);
            // GetMethods on an interface type returns only the methods that interface declares,
            // not those of interfaces it inherits.
            MethodInfo[] methods = type.GetMethods();
            Type attributeType = typeof(ApiVersionAttribute);
            foreach (MethodInfo methodInfo in methods)
            {
                // With overloads, the first one seen that carries the attribute sets the entry.
                // Methods without the attribute get no entry.
                if (!SignalRBasedRobotClient.ApiNameVersionMap.ContainsKey(methodInfo.Name) && methodInfo.GetCustomAttributes(attributeType, true).FirstOrDefault<object>() is ApiVersionAttribute apiVersionAttribute)
                {
                    Version version;
                    // An attribute version that does not parse falls back to 1.0, which every
                    // server passes since ApiVersion starts at 1.0.
                    SignalRBasedRobotClient.ApiNameVersionMap[methodInfo.Name] = Version.TryParse(apiVersionAttribute.Version, out version) ? version : new Version("1.0");
                }
            }
        }

        /// <summary>
        /// Marked as an error, so any call to this overload fails to compile; it forwards with
        /// CancellationToken.None.
        /// </summary>
        [Obsolete("use the method with cancellation token", true)]
        public Task<RobotReply> ReportCompletionAsync(
      RunInstanceResult completionResult)
        {
            return this.ReportCompletionAsync(completionResult, CancellationToken.None);
        }

        /// <summary>
        /// The answer is cached per run instance. Repeated calls for the same id make no hub call,
        /// and a different id asks again.
        /// </summary>
        public async Task<bool> IsUploadLogsAfterCompleteEnabled(Guid runInstanceId)
        {
            if (!this.isUploadLogsAfterCompleteEnabled.HasValue || lastRunInstanceId != runInstanceId)
            {
                if (this.IsApiSupported("CheckUploadLogsAfterCompleteEnabledAsync"))
                    this.isUploadLogsAfterCompleteEnabled = await _connection.InvokeAsync<bool>("CheckUploadLogsAfterCompleteEnabledAsync", runInstanceId);
                else
                    this.isUploadLogsAfterCompleteEnabled = false;
                lastRunInstanceId = runInstanceId;
            }
            return this.isUploadLogsAfterCompleteEnabled.Value;
        }

        private bool? isUploadLogsAfterCompleteEnabled;

        public Task ReleaseLicenseQuotaAsync(
          CancellationToken token)
        {
            // The MockCancellationToken goes to the hub as the first argument, while the caller's
            // token cancels the invocation itself.
            return this.VersionCheckAndCallApi(() => this._connection.InvokeAsync("ReleaseLicenseQuotaAsync", (object)MockCancellationToken.None, token));
        }
        /// <summary>
        /// Returns null, empty or whitespace input unchanged. Otherwise it gzips the UTF-8 bytes
        /// and returns them as Base64, which is 4 characters per 3 bytes, rounded up.
        /// </summary>
        public static string CompressString(string str)
        {
            if (string.IsNullOrWhiteSpace(str))
            {
                return str;
            }
            var bytes = Encoding.UTF8.GetBytes(str);
            using var msi = new MemoryStream();
            // leaveOpen is true so the MemoryStream can still be read after the gzip stream is
            // closed.
            using (var gs = new GZipStream(msi, CompressionMode.Compress, true))
            {
                gs.Write(bytes, 0, bytes.Length);
                // Closing writes the gzip trailer; reading before this would return a truncated
                // stream.
                gs.Close();

                var data = new byte[msi.Length];
                msi.Position = 0;
                msi.Read(data, 0, data.Length);

                return Convert.ToBase64String(data);
            }
        }
    }

    /// <summary>
    /// Serialisable struct with the two token flags, sent as a hub argument. The static None is the
    /// default value, with both flags false.
    /// </summary>
    public struct MockCancellationToken
    {
        public static MockCancellationToken None { get; }

        /// <summary>
        /// The argument is ignored; this constructor always sets CanBeCanceled to true and
        /// IsCancellationRequested to false.
        /// </summary>
        public MockCancellationToken(bool canceled)
        {
            this.CanBeCanceled = true;
            this.IsCancellationRequested = false;
        }

        public bool CanBeCanceled { get; }

        public bool IsCancellationRequested { get; }
    }
}
