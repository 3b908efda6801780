// Plain stand-in for the management console (a server that commands robots; it is not rebuilt):
// the program. It listens on loopback, creates one robot and prints its connection strings and the
// id of the company its users and robots belong to.
using Microsoft.Extensions.Configuration;

namespace Velrirex.Console.Stub
{
    public static class Program
    {
        /// <summary>
        /// Settings (command line --name value): Port (0 picks a free one), Packages (the folder of
        /// packages it serves, one folder per package holding one file per version, named after
        /// the version), ReportIntervalSeconds (the heartbeat interval it asks of robots) and Users
        /// (the users who sign in, as --Users:account password).
        /// </summary>
        public static async Task Main(string[] args)
        {
            var config = new ConfigurationBuilder().AddCommandLine(args).Build();
            await using var stub = await ConsoleStub.StartAsync(config.GetValue("Port", 5100), config.GetValue("Packages", "packages"), config.GetValue("ReportIntervalSeconds", 30),
                config.GetSection("Users").GetChildren().ToDictionary(p => p.Key, p => p.Value));
            var robot = stub.CreateRobot();
            System.Console.WriteLine($"console stand-in on {stub.Url}");
            System.Console.WriteLine($"V4 connection string:       {robot.ConnectionString}");
            System.Console.WriteLine($"Belretec connection string: {robot.BelretecConnectionString}");
            System.Console.WriteLine($"company id:                 {stub.CompanyId}");
            stub.Called += call => System.Console.WriteLine($"{call.RobotId} {call.Method} {string.Join(" ", call.Args)}");
            await stub.WaitForShutdownAsync();
        }
    }
}
