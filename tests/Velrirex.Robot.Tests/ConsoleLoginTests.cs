/*
 * Signs the monitor in to the console stub's one account through the running service, then checks
 * the user pushed back, relayed data queries, logout, and the error for a wrong password. Each
 * test starts its own stub with that account. Login builds a request that uses the stub's URL for
 * both API and authentication and the stub's company id, and only the password varies. Ids reads
 * the id of each item under list in the relayed JSON.
 */
using System.Text.Json;
using BraleVex.DataContract.Robot;
using Velrirex.Robot.Common.Models;
using Velrirex.Console.Stub;
using Xunit;

namespace Velrirex.Robot.Tests;

/// <summary>
/// The monitor's console login relay through the running service to the console stand-in
/// (stubs/Velrirex.Console.Stub), whose user alice signs in with the password secret.
/// </summary>
[Collection("net.tcp")]
public class ConsoleLoginTests(ServiceFixture service) : IClassFixture<ServiceFixture>, IAsyncLifetime
{
    private ConsoleStub _stub;

    /// <summary>
    /// The dictionary maps each account to its password for the stub's sign-in.
    /// </summary>
    public async Task InitializeAsync() => _stub = await ConsoleStub.StartAsync(0, "no-packages", 30, new Dictionary<string, string> { ["alice"] = "secret" });

    public async Task DisposeAsync() => await _stub.DisposeAsync();

    private ProxyConsoleLoginRequest Login(string password) => new()
    {
        ApiUrl = _stub.Url,
        AuthenticationUrl = _stub.Url,
        Account = "alice",
        Password = password,
        ConsoleVersion = "V4",
        Properties = new() { ["companyId"] = _stub.CompanyId.ToString() }
    };

    private static IEnumerable<Guid> Ids(BaseResponse<ProxyQueryConsoleDataDto> res) =>
        JsonDocument.Parse(res.Result.JsonData).RootElement.GetProperty("list").EnumerateArray().Select(p => p.GetProperty("id").GetGuid());

    [Fact]
    public async Task Login_PushesTheUser_QueriesCompaniesAndRobots_ThenLogoutLeavesTheLastUser()
    {
        var robot = _stub.CreateRobot();
        var monitor = service.Monitor(out var id);
        try
        {
            var user = new TaskCompletionSource<ProxyConsoleUserDto>();
            var lastUser = new TaskCompletionSource<ProxyConsoleUserDto>();
            monitor.OnProxySendConsoleUserEvent += p => user.TrySetResult(p);
            monitor.OnProxySendLastConsoleUserEvent += p => lastUser.TrySetResult(p);

            Assert.Equal(0, (await monitor.ProxyConsoleLoginAsync(id, Login("secret"))).ErrorCode);
            var pushed = await user.Task.WaitAsync(TimeSpan.FromSeconds(10));
            // The pushed user repeats the account as its user name and carries no password back.
            Assert.Equal(("alice", "alice", null), (pushed.Account, pushed.UserName, pushed.Password));

            var companies = await monitor.ProxyQueryConsoleDataAsync(id, new ProxyQueryConsoleDataRequest { DataType = "company", PageSize = 10 });
            // The stub has one company, its own CompanyId.
            Assert.Equal(_stub.CompanyId, Assert.Single(Ids(companies)));
            // Robots are queried within that company, and the robot created above must be among
            // them.
            var robots = await monitor.ProxyQueryConsoleDataAsync(id, new ProxyQueryConsoleDataRequest { DataType = "robot", PageSize = 100, Properties = new() { ["companyId"] = _stub.CompanyId.ToString() } });
            Assert.Contains(robot.Id, Ids(robots));

            Assert.Equal(0, (await monitor.ProxyConsoleLogoutAsync(id, new ProxyConsoleLogoutRequest())).ErrorCode);
            // After logout, relayed queries answer with the message User_NotLogin instead of data.
            Assert.Equal("User_NotLogin", (await monitor.ProxyQueryConsoleDataAsync(id, new ProxyQueryConsoleDataRequest { DataType = "robot" })).Message);
            // Signed out, the monitor is given the user signed in last.
            Assert.Equal(0, (await monitor.ProxyRefreshConsoleUserInfoAsync(id, new ProxyRefreshConsoleUserInfoRequest())).ErrorCode);
            Assert.Equal("alice", (await lastUser.Task.WaitAsync(TimeSpan.FromSeconds(10))).Account);
        }
        finally
        {
            monitor.ConnectionAdapter.DisConnect();
        }
    }

    [Fact]
    public async Task Login_WrongPassword_AnswersTheLoginError()
    {
        var monitor = service.Monitor(out var id);
        try
        {
            var res = await monitor.ProxyConsoleLoginAsync(id, Login("wrong"));
            // A wrong password answers error code -1 with the login error's message key.
            Assert.Equal((-1, "Login_PasswordOrUserNameError"), (res.ErrorCode, res.Message));
        }
        finally
        {
            monitor.ConnectionAdapter.DisConnect();
        }
    }
}
