/*
 * Runs the robot service as a hosted background service and ends the process once it can no longer
 * look up its parent process. ExecuteAsync starts a watcher task, starts the robot service
 * synchronously, and then returns a completed task; start errors are logged but do not stop the
 * host.
 */
using Velrirex.Robot.Common;
using Velrirex.Robot.Platform.Linux;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System.Diagnostics;

namespace Velrirex.Robot.Service;

public class RobotMainService : BackgroundService
{
    private readonly ILogger<RobotMainService> _logger;
    private readonly Service.RobotService _service;
    private IServiceProvider _serviceProvider;

    public RobotMainService(ILogger<RobotMainService> logger, IServiceProvider serviceProvider)
    {
        _logger = logger;
        _serviceProvider = serviceProvider;
        _service = new Service.RobotService(serviceProvider);
    }

    protected override Task ExecuteAsync(CancellationToken stoppingToken)
    {
        var parentCancellationToken = new CancellationTokenSource();
        Task.Run(async () =>
        {
            // Once the parent id no longer refers to a running process, Process.GetProcessById
            // throws, which lands in the catch and exits with code -1.
            var parentProcessId = ProcessHelper.GetParentProcessId();
            try
            {
                while (!parentCancellationToken.IsCancellationRequested)
                {
                    var parentProcess = Process.GetProcessById(parentProcessId);
                    if (!parentProcess.HasExited)
                    {
                        await Task.Delay(5000);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "get parent process error, exiting...");
                Environment.Exit(-1);
            }
        });

        try
        {
            _service.Start();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "main service error");
        }

        return Task.CompletedTask;
    }
}
