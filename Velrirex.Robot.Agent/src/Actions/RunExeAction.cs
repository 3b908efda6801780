/*
 * Runs an executable and, when a named pipe name is given, forwards its output to that pipe as
 * JSON lines. The constructor builds a pipeline that groups output lines into batches and writes
 * them one batch at a time. Run connects the pipe, starts the process and sends a process info
 * message. It then waits for the process to exit, completes the pipeline, waits for the last
 * batch, and copies the child's exit code to the agent.
 */
using System.Diagnostics;
using System.IO.Pipes;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Reactive.Subjects;
using Velrirex.Robot.Agent.Models;
using SharedResources;

namespace Velrirex.Robot.Agent.Actions;

internal class RunExeAction : BaseAction
{
    private static readonly VelrirexLogger _logger = VelrirexLogger.GetLogger<RunExeAction>();
    private readonly bool _enablePipeline;
    private readonly CancellationTokenSource _subjectCancelTokenSource = new();
    private readonly Subject<string> _subject = new();
    private Process _process;
    private StreamWriter _writer;
    private Task _sending = Task.CompletedTask;
    public RunExeAction(Options opt) : base(opt)
    {
        _enablePipeline = !string.IsNullOrWhiteSpace(Option.NamedpipeName);
        if (_enablePipeline)
        {
            // A batch is released every half second, or as soon as 99 lines arrive, and empty
            // batches are dropped; Concat writes batches in order without overlap. For example,
            // 250 lines arriving at once go out as 99, 99 and 52.
            _sending = _subject.Buffer(TimeSpan.FromSeconds(0.5), 99)
                .Where(x => x.Count > 0)
                .Select(list => Observable.FromAsync(() => SendLogs(list)))
                .Concat()
                .LastOrDefaultAsync()
                .ToTask(_subjectCancelTokenSource.Token);

        }

    }

    public override void CheckValid()
    {
        if (string.IsNullOrWhiteSpace(Option.ExeFilePath))
        {
            throw new ArgumentException("exe path missing");
        }
    }

    public override async Task Run()
    {
        var processInfo =
            new ProcessStartInfo(Option.ExeFilePath)
            {
                RedirectStandardError = _enablePipeline,
                RedirectStandardOutput = _enablePipeline,
                UseShellExecute = false,
                CreateNoWindow = true
            };
        if (!string.IsNullOrEmpty(Option.ExeArguments))
        {
            // Strips the braces added by Options.ToString, so {a b} becomes a b.
            processInfo.Arguments = Option.ExeArguments.TrimStart('{').TrimEnd('}');
        }

        _process = new Process();
        _process.StartInfo = processInfo;
        // create pipe stream
        if (_enablePipeline)
        {
            var pipe = new NamedPipeClientStream(".", Option.NamedpipeName, PipeDirection.Out);
            // Waits for a server pipe on the local machine, so the writer exists before any output
            // arrives.
            await pipe.ConnectAsync();
            _writer = new StreamWriter(pipe);
            _writer.AutoFlush = true;

            _process.OutputDataReceived += (_, args) =>
            {
                if (args?.Data != null) 
                _subject.OnNext(args.Data);
            };

            _process.ErrorDataReceived += (_, args) =>
            {
                if (args?.Data != null) 
                    _subject.OnNext(args.Data);
            };
        }

        _process.Start();

        if (_enablePipeline)
        {
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
            string processName;
            // ProcessName throws InvalidOperationException once the process has exited, so the
            // file name without its extension is used instead.
            try { processName = _process.ProcessName; }
            catch (InvalidOperationException) { processName = Path.GetFileNameWithoutExtension(processInfo.FileName); }
            await _writer.WriteLineAsync(new PipeMessage()
            {
                Type = PipeMessageType.ProcessInfo,
                Body = new PipeMessage.ProcessInfo()
                {
                    ProcessId = _process.Id,
                    ProcessName = processName
                }.ToString()
            }.ToString());
        }


        // While asynchronous reads are active, this also waits for both streams to reach end of
        // file, so no line arrives after OnCompleted.
        _process.WaitForExit();
        if (_enablePipeline)
        {
            // Flushes the last partial buffer and waits until that batch has been written.
            _subject.OnCompleted();
            await _sending;
        }

        // The agent exits with the child's code when Main returns normally.
        Environment.ExitCode = _process.ExitCode;
    }

    private async Task SendLogs(IList<string> logs)
    {
        foreach (var log in logs)
        {
            await _writer.WriteLineAsync(new PipeMessage()
            {
                Type = PipeMessageType.Log,
                Body = log
            }.ToString());
        }
    }

    /// <summary>
    /// Kills the child and logs any failure instead of throwing it.
    /// </summary>
    public override Task Stop()
    {
        try
        {
            _process?.Kill();
        }
        catch (Exception e)
        {
            _logger.Error(e, "kill process error");
        }

        return Task.CompletedTask;
    }
}
