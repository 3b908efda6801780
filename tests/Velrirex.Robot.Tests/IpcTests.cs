/*
 * Runs a net.tcp server and its clients in one process and checks calls in both directions.
 * StartServer reserves a free loopback port and starts a WcfNetTcpServer under a path unique to
 * the run. Connect waits for that server and connects a client under a connect id. Each test wires
 * its handlers onto the server before any client connects, then stops its clients and the server
 * in finally. The first test covers reply calls, one-way calls, per-client pushes and
 * reconnecting. The second checks that a handler's exception reaches the caller as a fault
 * carrying its message.
 */
using System.Net;
using System.Net.Sockets;
using BraleVex.DataContract.Robot;
using Velrirex.Robot.Common.Models;
using Velrirex.Robot.Platform.IPCMigration.Communication.WcfNetTcp;
using Velrirex.Robot.Platform.IPCMigration.Models;
using Xunit;

namespace Velrirex.Robot.Tests;

/// <summary>
/// The service's net.tcp IPC endpoint (the IPC part's WcfNetTcpServer) answered by its own WCF client, on a
/// free loopback port given through the ProxyServer address setting. Its handlers on the static
/// service events outlive it, so it shares a collection with the service tests.
/// </summary>
[Collection("net.tcp")]
public class IpcTests
{
    private static (WcfNetTcpServer Server, string Address) StartServer()
    {
        // Port 0 makes the OS pick a free port. Its number is read back and the listener stopped
        // so the server can bind it; the Guid path keeps two runs from sharing one address.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        var settings = new ProxyServer { ServerAddress = $"net.tcp://127.0.0.1:{port}/{Guid.NewGuid():N}" };
        var server = new WcfNetTcpServer(settings.ServerAddress, settings.EndpointAddress);
        Assert.True(server.Start());
        // The client must be given the server address joined to ProxyServer's EndpointAddress, the
        // same two parts the server was built from.
        return (server, settings.ServerAddress + "/" + settings.EndpointAddress);
    }

    private static WcfNetTcpClient Connect(string address, string id)
    {
        var client = new WcfNetTcpClient(address, id, 5, 3);
        // Waits up to 10 000 ms for the endpoint before connecting; either step failing fails the
        // test at once rather than on the first call.
        Assert.True(client.WaitServerAvailable(10_000));
        Assert.True(client.TryConnect());
        return client;
    }

    [Fact]
    public async Task Clients_CallTheServer_AndEachGetsItsOwnPushes()
    {
        var (server, address) = StartServer();
        // Continuations run asynchronously, so the awaiting test does not resume on the WCF thread
        // that completes the source.
        var stoppedJob = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
        server.OnGetShortcutAsyncEvent += async (id, req) => new BaseResponse<ProxyShortcutDto>(new ProxyShortcutDto { Id = id + ":" + req.Id });
        server.OnStopJobEvent += (id, req) => stoppedJob.TrySetResult(id + ":" + req.JobId);
        var first = Connect(address, "First");
        var second = Connect(address, "second");
        try
        {
            var reply = await first.GetShortcutAsync("first", new ProxyGetShortcutRequest { Id = "s1" });
            Assert.Equal("first:s1", reply.Result.Id);

            first.StopJob("first", new StopJobRequest { JobId = "j1" });
            Assert.Equal("first:j1", await stoppedJob.Task.WaitAsync(TimeSpan.FromSeconds(10)));

            var firstName = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            var secondName = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            first.OnSetRobotNameEvent += name => firstName.TrySetResult(name);
            second.OnSetRobotNameEvent += name => secondName.TrySetResult(name);
            server.SetRobotName("first", "robot-1");
            // The push is addressed to "SECOND" while that client connected as "second", so the
            // test expects the server to match connect ids without regard to case.
            server.SetRobotName("SECOND", "robot-2");
            Assert.Equal("robot-1", await firstName.Task.WaitAsync(TimeSpan.FromSeconds(10)));
            Assert.Equal("robot-2", await secondName.Task.WaitAsync(TimeSpan.FromSeconds(10)));

            // A client that disconnected can connect again.
            first.DisConnect();
            Assert.True(first.TryConnect());
            Assert.Equal("first:s2", (await first.GetShortcutAsync("first", new ProxyGetShortcutRequest { Id = "s2" })).Result.Id);
        }
        finally
        {
            first.DisConnect();
            second.DisConnect();
            server.Stop();
        }
    }

    [Fact]
    public void HandlerThrows_ClientGetsTheFaultText()
    {
        var (server, address) = StartServer();
        server.OnGetLocalPackageCountEvent += (id, req) => throw new InvalidOperationException("package store is locked");
        var client = Connect(address, "faulty");
        try
        {
            // The handler's InvalidOperationException is expected as a FaultException on the
            // client side, with the original message text unchanged.
            var fault = Assert.Throws<System.ServiceModel.FaultException>(() => client.GetLocalPackageCount("faulty", new GetLocalPackagesRequest()));
            Assert.Equal("package store is locked", fault.Message);
        }
        finally
        {
            client.DisConnect();
            server.Stop();
        }
    }
}
