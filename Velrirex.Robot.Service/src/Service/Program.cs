/*
 * Starts the robot as a generic host. It marks the current module as the console, sets up
 * configuration, logging and service-provider checks, then registers the main background service
 * and the client and API controllers as singletons. Run blocks until the host stops.
 */
using Velrirex.Robot.Common;
using Velrirex.Robot.Common.Enums;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System.Reflection;

namespace Velrirex.Robot.Service;

public class Program
{
    public static void Main(string[] args)
    {
        // CurrentModule is set before the host is built, so anything that reads it during startup
        // sees the console value.
        Consts.CurrentModule = RobotModule.Console;
        CreateHostBuilder(args).Build().Run();
    }

    public static IHostBuilder CreateHostBuilder(string[] args)
    {
        return new HostBuilder()
            .UseContentRoot(Directory.GetCurrentDirectory())
            .ConfigureHostConfiguration(config =>
            {
                config.AddEnvironmentVariables(prefix: "DOTNET_");
                if (args != null) config.AddCommandLine(args);
            })
            .ConfigureAppConfiguration((hostingContext, config) =>
            {
                var env = hostingContext.HostingEnvironment;
                // Both JSON files are optional and are not reloaded when they change; the
                // environment-specific file is added second, so its values override the base file.
                config.AddJsonFile("appsettings.service.json", true, false)
                    .AddJsonFile($"appsettings.{env.EnvironmentName}.json", true, false);

                // User secrets load only in Development, from the assembly named by the
                // application name, and a missing secrets file is tolerated.
                if (env.IsDevelopment())
                    if (!string.IsNullOrEmpty(env.ApplicationName))
                    {
                        var appAssembly = Assembly.Load(new AssemblyName(env.ApplicationName));
                        if (appAssembly != null)
                            config.AddUserSecrets(appAssembly, true);
                    }

                // Environment variables and then command-line arguments are added last, so they
                // override both JSON files.
                config.AddEnvironmentVariables();
                if (args != null) config.AddCommandLine(args);
            })
            .ConfigureLogging((hostingContext, logging) =>
            {
                // This filter passes only warnings and above, for every provider and category.
                logging.AddFilter(level => level >= LogLevel.Warning);
                logging.Configure(options =>
                {
                    options.ActivityTrackingOptions = ActivityTrackingOptions.SpanId | ActivityTrackingOptions.TraceId | ActivityTrackingOptions.ParentId;
                });
            })
            .UseDefaultServiceProvider((context, options) =>
            {
                var isDevelopment = context.HostingEnvironment.IsDevelopment();
                // Scope validation and build-time checks of registrations run only in Development.
                options.ValidateScopes = isDevelopment;
                options.ValidateOnBuild = isDevelopment;
            })
            .ConfigureServices((hostContext, services) =>
            {
                services.AddHostedService<RobotMainService>();
                services.AddSingleton<Abstractions.Controller.Client.Interface.IClientController<Worker.UserWorker>, Controller.ClientController>();
                services.AddSingleton<Abstractions.Controller.Api.Interface.IApiController<Worker.UserWorker>, Controller.ApiController>();
            });
    }
}
