/*
 * Records the screen to a video file by running ffmpeg as a child process. Run first starts a
 * waiting task, which either polls the executor process or reads the console for 'q'. It then
 * launches ffmpeg and waits until that task ends, ffmpeg exits on its own, or the shared token is
 * cancelled. After that it asks ffmpeg to stop through standard input, cancels the token through
 * Finish so the waiting task ends, and rethrows any recorded AgentException.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using SharedResources;

namespace Velrirex.Robot.Agent.Actions;

internal class RecordVideoAction : BaseAction
{
    private static readonly VelrirexLogger _logger = VelrirexLogger.GetLogger<RecordVideoAction>();
    private readonly CancellationTokenSource _recordingTokenSource;
    /// <summary>
    /// Set only for out-of-memory failures; Run throws it after cleanup, so Program exits with its
    /// code.
    /// </summary>
    private AgentException _exception;

    public RecordVideoAction(Options opt) : base(opt)
    {
        _recordingTokenSource = new CancellationTokenSource();
    }

    public override void CheckValid()
    {
        if (string.IsNullOrWhiteSpace(Option.FfmpegPath))
        {
            throw new ArgumentException("ffmpeg path missing");
        }

        if (!File.Exists(Option.FfmpegPath))
        {
            throw new ArgumentException("ffmpeg is not exists in " + Option.FfmpegPath);
        }

        if (string.IsNullOrWhiteSpace(Option.RecordVideoOutputFileName))
        {
            throw new ArgumentException("video output path missing");
        }
    }

    public override async Task Run()
    {
        if (OperatingSystem.IsWindows())
        {
            SetProcessDPIAware();
        }

        var token = _recordingTokenSource.Token;
        // Records until the executor process exits or, without one, until 'q' is typed.
        var waiting = Option.ExecutorProcessId.HasValue
            ? ExecutorMonitoring(Option.ExecutorProcessId.Value, token)
            : WaitingInput(token);
        try
        {
            // With frame rate 30 and CRF 23 on Windows, the arguments become -framerate 30 -f
            // gdigrab -i desktop -c:v libx264 -pix_fmt yuv420p -crf 23 -y and then the output
            // name; -y overwrites an existing file.
            var args = new List<string>();
            // RecordFramerate is unsigned, so only 0 leaves the option out and lets ffmpeg choose.
            if (Option.RecordFramerate > 0)
            {
                args.AddRange(new[] { "-framerate", Option.RecordFramerate.ToString() });
            }

            // On Linux the screen is the X display named in DISPLAY.
            args.AddRange(OperatingSystem.IsWindows()
                ? new[] { "-f", "gdigrab", "-i", "desktop" }
                : new[] { "-f", "x11grab", "-i", Environment.GetEnvironmentVariable("DISPLAY") ?? ":0" });
            args.AddRange(new[] { "-c:v", "libx264", "-pix_fmt", "yuv420p" });
            if (Option.RecordCrf.HasValue)
            {
                args.AddRange(new[] { "-crf", Option.RecordCrf.Value.ToString() });
            }

            args.AddRange(new[] { "-y", Option.RecordVideoOutputFileName });
            // Standard input is redirected so that the 'q' command below can be written to ffmpeg.
            var info = new ProcessStartInfo(Option.FfmpegPath, args) { RedirectStandardInput = true, UseShellExecute = false };
            using var ffmpeg = Process.Start(info);
            // The infinite delay only finishes when the token is cancelled, which lets Stop or an
            // error end the wait; WhenAny does not throw for a cancelled task.
            await Task.WhenAny(waiting, ffmpeg.WaitForExitAsync(), Task.Delay(Timeout.Infinite, token));
            if (!ffmpeg.HasExited)
            {
                // 'q' makes ffmpeg write the end of the file before it exits.
                await ffmpeg.StandardInput.WriteAsync('q');
                await ffmpeg.StandardInput.FlushAsync();
                await ffmpeg.WaitForExitAsync();
            }

            _logger.Debug("ffmpeg exit with code " + ffmpeg.ExitCode);
        }
        catch (Exception e)
        {
            OnRecordingError(e);
        }

        await Finish();
        if (_exception != null)
        {
            throw _exception;
        }
    }

    private void OnRecordingError(Exception exception)
    {
        _logger.Error(exception, "recording error captrued");
        // Other exceptions are only logged, so Run then finishes normally.
        if (exception is OutOfMemoryException)
        {
            _exception = new AgentException(ErrorCode.OutOfMemory);
            _recordingTokenSource.Cancel();
        }
    }

    [DllImport("user32.dll")]
    private static extern bool SetProcessDPIAware();

    public override Task Stop()
    {
        _recordingTokenSource?.Cancel();
        return Task.CompletedTask;
    }

    public async Task Finish()
    {
        await Stop();
    }

    /// <summary>
    /// Polls once a second until the executor has exited, can't be found, or the token is
    /// cancelled. GetProcessById throws ArgumentException when no process has that id, and this
    /// counts as an exit. The second after the loop keeps recording one second longer.
    /// </summary>
    private Task ExecutorMonitoring(int executorProcessId, CancellationToken token)
    {
        return Task.Run(async () =>
        {
            while (!token.IsCancellationRequested)
            {
                try
                {
                    var process = System.Diagnostics.Process.GetProcessById(executorProcessId);
                    if (process.HasExited)
                    {
                        break;
                    }

                    await Task.Delay(TimeSpan.FromSeconds(1));
                }
                catch (ArgumentException _)
                {
                    break;
                }
                catch (InvalidOperationException _)
                {
                    break;
                }
                catch (Exception e)
                {
                    _logger.Error(e, "monitoring the executor process failed");
                    break;
                }
            }

            await Task.Delay(TimeSpan.FromSeconds(1));
            _logger.Debug("executor monitoring exit");
        });
    }

    /// <summary>
    /// Reads console characters until 'q' arrives or the token is cancelled. The token passed to
    /// Task.Run only stops the task from starting if it is already cancelled; it does not interrupt
    /// a pending Read.
    /// </summary>
    private Task WaitingInput(CancellationToken token)
    {
        return Task.Run(() =>
        {
            var input = System.Console.Read();
            while (!token.IsCancellationRequested && input != 'q')
            {
                input = System.Console.Read();
            }
        }, token);
    }
}
