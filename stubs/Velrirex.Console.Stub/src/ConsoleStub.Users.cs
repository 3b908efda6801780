// Plain stand-in for the management console (a server that commands robots; it is not rebuilt): its
// users. A user of the Users setting signs in at the token endpoint with the password grant and
// refreshes with the refresh_token grant; with the bearer token the REST API answers the user, the
// console's one company and department, its robots and licences (none: it grants no licence), and
// creates robots.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Velrirex.Console.Framework.DTO;

namespace Velrirex.Console.Stub
{
    public sealed partial class ConsoleStub
    {
        private readonly Dictionary<string, string> _users;
        private readonly ConcurrentDictionary<string, string> _userTokens = new();
        private readonly ConcurrentDictionary<string, string> _refreshTokens = new();

        /// <summary>The console's company and its department, which every user belongs to.</summary>
        public Guid CompanyId { get; } = Guid.NewGuid();
        public Guid DepartmentId { get; } = Guid.NewGuid();

        private void MapUserApi(WebApplication app)
        {
            app.MapGet("/v2/CompanyUsers/self", (HttpRequest request) => Authorized(request, account =>
                request.Headers["companyId"] != CompanyId.ToString() ? Results.StatusCode(StatusCodes.Status403Forbidden) :
                Results.Json(new { userId = NameGuid("user/" + account).ToString(), name = account, userExtensionInfo = new Dictionary<string, string> { ["departmentId"] = DepartmentId.ToString() } })));
            app.MapGet("/v2/companies/companylist", (HttpRequest request) => Authorized(request, _ => Page(request, new[] { new { id = CompanyId, name = "console stand-in" } })));
            app.MapGet("/v2/departments/tree", (HttpRequest request) => Authorized(request, _ => Results.Json(new[] { new { id = DepartmentId, name = "console stand-in", children = Array.Empty<object>() } })));
            app.MapGet("/v2/robots", (HttpRequest request) => Authorized(request, _ => Page(request, _robots.Values.OrderBy(p => p.Name).Select(p => new { id = p.Id, name = p.Name }))));
            app.MapGet("/v2/rpalicenses", (HttpRequest request) => Authorized(request, _ => Page(request, Array.Empty<object>())));
            app.MapPost("/v2/robots", (HttpRequest request, JsonElement body) => Authorized(request, _ =>
            {
                var robot = CreateRobot(body.TryGetProperty("name", out var name) ? name.GetString() : null);
                return Results.Json(new { id = robot.Id, name = robot.Name, connectionString = robot.ConnectionString });
            }));
            app.MapPut("/v2/rpalicensebindings/bindTo", (HttpRequest request) => Authorized(request, _ =>
                Results.Json(new { code = "NoLicenseAvailable", message = "no licence available" }, statusCode: StatusCodes.Status400BadRequest)));
        }

        /// <summary>
        /// The password grant of a user of the settings, or a refresh token given before (once),
        /// gets a bearer token for an hour and a new refresh token.
        /// </summary>
        private IResult UserToken(IFormCollection form)
        {
            string account;
            if (form["grant_type"] == "password")
            {
                account = form["username"];
                if (account == null || !_users.TryGetValue(account, out var password) || password != form["password"])
                {
                    return Results.Json(new { error = "invalid_grant", error_description = "invalid_username_or_password" }, statusCode: StatusCodes.Status400BadRequest);
                }
            }
            else if (!_refreshTokens.TryRemove(form["refresh_token"].ToString(), out account))
            {
                return Results.Json(new { error = "invalid_grant" }, statusCode: StatusCodes.Status400BadRequest);
            }
            var token = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
            var refreshToken = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
            _userTokens[token] = account;
            _refreshTokens[refreshToken] = account;
            return Results.Json(new { access_token = token, expires_in = 3600, token_type = "Bearer", refresh_token = refreshToken, scope = form["scope"].ToString() });
        }

        /// <summary>Answers for the user whose bearer token the request carries; 401 without one.</summary>
        private IResult Authorized(HttpRequest request, Func<string, IResult> answer) =>
            _userTokens.TryGetValue(request.Headers.Authorization.ToString().Replace("Bearer ", ""), out var account) ? answer(account) : Results.StatusCode(StatusCodes.Status401Unauthorized);

        /// <summary>The page of pageIndex (from 0) and pageSize (all when none) with the count of all.</summary>
        private static IResult Page<T>(HttpRequest request, IEnumerable<T> items)
        {
            var all = items.ToList();
            int.TryParse(request.Query["pageIndex"], out var index);
            var size = int.TryParse(request.Query["pageSize"], out var s) && s > 0 ? s : Math.Max(all.Count, 1);
            return Results.Json(new PagedListResponseDTO<T> { Count = all.Count, List = all.Skip(index * size).Take(size).ToList() });
        }
    }
}
