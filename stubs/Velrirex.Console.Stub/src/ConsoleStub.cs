// Plain stand-in for the management console (a server that commands robots; it is not rebuilt): what
// the robot's console link calls on this machine. For a V4 console: the token endpoint, the SignalR
// robot hub, package downloads and file uploads, and its users' sign-in and REST API
// (ConsoleStub.Users.cs); for a Belretec gateway: its websocket and the same HTTP calls. It keeps
// what robots report and sends them commands. It grants no licence: no SKU, no floating quota, no
// Belretec licence.
using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Velrirex.Console.Stub
{
    /// <summary>A robot the console knows: its client id and secret, and its name.</summary>
    public record Robot(Guid Id, string Secret, string Name, string ConnectionString, string BelretecConnectionString);

    /// <summary>A call a robot made, or a message it sent, with its arguments as JSON.</summary>
    public record Call(Guid RobotId, string Method, JsonElement[] Args);

    /// <summary>A package version served from the packages folder: Packages/name/version.ext.</summary>
    public record PackageFile(Guid PackageId, string Name, Guid VersionId, string Version, string Path);

    public sealed partial class ConsoleStub : IAsyncDisposable
    {
        public const string ApiVersion = "1.8";
        private WebApplication _app;
        private readonly string _packages;
        private readonly string _files = Directory.CreateTempSubdirectory("console-stub").FullName;
        private readonly ConcurrentDictionary<Guid, Robot> _robots = new();
        private readonly ConcurrentDictionary<string, Guid> _tokens = new();
        private readonly ConcurrentDictionary<Guid, string> _hubConnections = new();
        private readonly ConcurrentDictionary<Guid, WebSocket> _sockets = new();
        private readonly string _supplierCode = Guid.NewGuid().ToString("N");
        private readonly string _supplierKey = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));

        public string Url { get; private set; }
        public int ReportIntervalSeconds { get; }
        public ConcurrentQueue<Call> Calls { get; } = new();
        public event Action<Call> Called;

        private ConsoleStub(string packages, int reportIntervalSeconds, IDictionary<string, string> users)
        {
            _packages = Path.GetFullPath(packages);
            _users = new Dictionary<string, string>(users ?? new Dictionary<string, string>(), StringComparer.OrdinalIgnoreCase);
            ReportIntervalSeconds = reportIntervalSeconds;
        }

        /// <summary>
        /// Starts the stand-in on loopback at the port (0 for a free one), with the users (account
        /// and password) who sign in to it.
        /// </summary>
        public static async Task<ConsoleStub> StartAsync(int port, string packages, int reportIntervalSeconds, IDictionary<string, string> users = null)
        {
            var builder = WebApplication.CreateBuilder();
            builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
            builder.Logging.ClearProviders();
            builder.Services.AddSignalR();
            var stub = new ConsoleStub(packages, reportIntervalSeconds, users);
            builder.Services.AddSingleton(stub);
            var app = stub._app = builder.Build();
            app.UseWebSockets();
            app.MapPost("/connect/token", stub.Token);
            stub.MapUserApi(app);
            app.MapHub<RobotHub>("/v2/robothub");
            app.MapHub<RobotHub>("/v2/robothublongpolling");
            app.MapPost("/robots", () => Results.Json(stub.CreateRobot()));
            app.MapPost("/robots/{id:guid}/commands/{method}", (Guid id, string method, JsonElement[] args) => stub.SendAsync(id, method, args.Cast<object>().ToArray()));
            app.MapGet("/packages/{versionId:guid}", (Guid versionId) =>
                stub.GetPackages().FirstOrDefault(p => p.VersionId == versionId) is { } file ? Results.File(file.Path) : Results.NotFound());
            // The package markets of the console, for a robot's token: this console has none.
            app.MapGet("/v2/marketplace", (HttpRequest request) =>
                stub.TokenOwner(request.Headers.Authorization.ToString().Replace("Bearer ", "")) == null ? Results.Unauthorized() : Results.Json(Array.Empty<object>()));
            app.MapPut("/files/{**path}", stub.SaveFile);
            app.MapPost("/files", stub.SaveMultipartFile);
            app.Map("/{robotId:guid}", stub.BelretecSocket);
            await app.StartAsync();
            stub.Url = app.Urls.First();
            return stub;
        }

        public Task WaitForShutdownAsync() => _app.WaitForShutdownAsync();

        public async ValueTask DisposeAsync()
        {
            await _app.StopAsync();
            await _app.DisposeAsync();
            Directory.Delete(_files, true);
        }

        /// <summary>A new robot with its V4 and Belretec connection strings.</summary>
        public Robot CreateRobot(string name = null)
        {
            var id = Guid.NewGuid();
            var secret = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
            var robot = new Robot(id, secret, name ?? $"robot {_robots.Count + 1}",
                $"AuthenticationUrl={Url}/connect/token;ClientId={id};ClientSecret={secret};HubUrl={Url}/v2/robothub",
                $"Api={Url}/;Id={id};SupplierCode={_supplierCode};SupplierKey={_supplierKey}");
            _robots[id] = robot;
            return robot;
        }

        public Robot GetRobot(Guid id) => _robots.TryGetValue(id, out var robot) ? robot : null;

        internal void Record(Guid robotId, string method, params object[] args)
        {
            var call = new Call(robotId, method, args.Select(p => JsonSerializer.SerializeToElement(p)).ToArray());
            Calls.Enqueue(call);
            Called?.Invoke(call);
        }

        /// <summary>Client credentials of a known robot get a bearer token for an hour.</summary>
        private async Task<IResult> Token(HttpRequest request)
        {
            var form = await request.ReadFormAsync();
            if (form["grant_type"] == "password" || form["grant_type"] == "refresh_token")
            {
                return UserToken(form);
            }
            if (form["grant_type"] != "client_credentials" || !Guid.TryParse(form["client_id"], out var id) || GetRobot(id)?.Secret != form["client_secret"])
            {
                return Results.Json(new { error = "invalid_client" }, statusCode: StatusCodes.Status400BadRequest);
            }
            var token = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
            _tokens[token] = id;
            return Results.Json(new { access_token = token, expires_in = 3600, token_type = "Bearer", scope = form["scope"].ToString() });
        }

        /// <summary>The robot a bearer token was given to.</summary>
        internal Guid? TokenOwner(string token) => token != null && _tokens.TryGetValue(token, out var id) ? id : null;

        internal void HubConnected(Guid robotId, string connectionId) => _hubConnections[robotId] = connectionId;

        internal void HubDisconnected(Guid robotId, string connectionId) => _hubConnections.TryRemove(new KeyValuePair<Guid, string>(robotId, connectionId));

        /// <summary>
        /// Sends a command to a connected robot: a hub method (with the trailing argument the
        /// robot's handlers take) or, to a Belretec robot, a websocket message with the first
        /// argument as its body.
        /// </summary>
        public async Task<IResult> SendAsync(Guid robotId, string method, params object[] args)
        {
            if (_hubConnections.TryGetValue(robotId, out var connectionId))
            {
                await _app.Services.GetRequiredService<IHubContext<RobotHub>>().Clients.Client(connectionId).SendCoreAsync(method, args.Append(new { }).ToArray());
                return Results.Ok();
            }
            if (_sockets.TryGetValue(robotId, out var socket))
            {
                await SendBelretec(socket, method, args.FirstOrDefault());
                return Results.Ok();
            }
            return Results.NotFound();
        }

        #region packages and files
        /// <summary>The package versions in the packages folder, read at each call.</summary>
        public List<PackageFile> GetPackages() => !Directory.Exists(_packages) ? new() :
            Directory.GetDirectories(_packages).SelectMany(dir => Directory.GetFiles(dir).Select(file =>
            {
                var name = Path.GetFileName(dir);
                var version = Path.GetFileNameWithoutExtension(file);
                return new PackageFile(NameGuid(name), name, NameGuid(name + "/" + version), version, file);
            })).OrderBy(p => p.Name).ThenBy(p => p.Version).ToList();

        private static Guid NameGuid(string name) => new(MD5.HashData(Encoding.UTF8.GetBytes(name)));

        /// <summary>Uppercase hex MD5 of the file.</summary>
        public static string Hash(string path)
        {
            using var stream = File.OpenRead(path);
            return Convert.ToHexString(MD5.HashData(stream));
        }

        /// <summary>Changes whenever a package version is added, changed or removed.</summary>
        internal string PackagesKey() => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(string.Join("|",
            GetPackages().Select(p => $"{p.VersionId}:{File.GetLastWriteTimeUtc(p.Path).Ticks}")))));

        public string FilePath(string path) => Path.Combine(_files, path);

        private async Task<IResult> SaveFile(string path, HttpRequest request)
        {
            var file = FilePath(path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            await using (var stream = File.Create(file))
            {
                await request.Body.CopyToAsync(stream);
            }
            return Results.Created();
        }

        /// <summary>A Belretec upload: the multipart field "file"; answers the new file's id.</summary>
        private async Task<IResult> SaveMultipartFile(HttpRequest request)
        {
            var form = await request.ReadFormAsync();
            var fileId = Guid.NewGuid().ToString("N");
            await using (var stream = File.Create(FilePath(fileId)))
            {
                await form.Files["file"].CopyToAsync(stream);
            }
            return Results.Json(new { successful = true, resultValue = new { fileId } });
        }
        #endregion

        #region Belretec gateway
        /// <summary>
        /// The licence this console would grant the robot, in the gateway's form "id-payload-signature"
        /// with the payload as Base64 of UTF-16 JSON; the stand-in has no signing key, so the
        /// signature is empty and the robot refuses it.
        /// </summary>
        private string UnsignedLicense(Guid robotId) => $"{robotId:N}-" + Convert.ToBase64String(Encoding.Unicode.GetBytes(JsonSerializer.Serialize(new
        {
            ProductName = "robot",
            LicensedTo = GetRobot(robotId).Name,
            LicensedTime = DateTime.Now
        }))) + "-";

        private static Task SendBelretec(WebSocket socket, string action, object body) =>
            socket.SendAsync(Encoding.UTF8.GetBytes(JsonSerializer.Serialize(new { Action = action, Body = JsonSerializer.Serialize(body) })), WebSocketMessageType.Text, true, CancellationToken.None);

        /// <summary>
        /// The websocket of a Belretec robot. Register must carry the supplier's code and the
        /// uppercase hex MD5 of code and key; it is answered with the robot's licence, unsigned. Every
        /// message is kept, and so is the reason the robot closes.
        /// </summary>
        private async Task BelretecSocket(HttpContext context, Guid robotId)
        {
            if (!context.WebSockets.IsWebSocketRequest || GetRobot(robotId) == null)
            {
                context.Response.StatusCode = StatusCodes.Status404NotFound;
                return;
            }
            using var socket = await context.WebSockets.AcceptWebSocketAsync();
            _sockets[robotId] = socket;
            var buffer = new byte[64 * 1024];
            try
            {
                while (socket.State == WebSocketState.Open)
                {
                    using var message = new MemoryStream();
                    WebSocketReceiveResult result;
                    do
                    {
                        result = await socket.ReceiveAsync(buffer, context.RequestAborted);
                        message.Write(buffer, 0, result.Count);
                    } while (!result.EndOfMessage);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        Record(robotId, "Close", result.CloseStatusDescription);
                        await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);
                        break;
                    }
                    using var json = JsonDocument.Parse(message.ToArray());
                    var action = json.RootElement.GetProperty("Action").GetString();
                    var body = JsonDocument.Parse(json.RootElement.GetProperty("Body").GetString() ?? "null").RootElement;
                    Record(robotId, action, body);
                    if (action == "Register")
                    {
                        var secret = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(_supplierCode + "\n" + _supplierKey)));
                        if (body.GetProperty("SupplierCode").GetString() != _supplierCode || body.GetProperty("SupplierSecret").GetString() != secret)
                        {
                            await socket.CloseAsync(WebSocketCloseStatus.PolicyViolation, "invalid supplier", CancellationToken.None);
                            break;
                        }
                        await SendBelretec(socket, "sendlicense", new { LicenseContent = UnsignedLicense(robotId) });
                    }
                }
            }
            catch (Exception ex) when (ex is WebSocketException or OperationCanceledException)
            {
            }
            finally
            {
                _sockets.TryRemove(new KeyValuePair<Guid, WebSocket>(robotId, socket));
            }
        }
        #endregion
    }
}
