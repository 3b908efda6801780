// Plain stand-in for the executor (Velrirex.Executor, the workflow engine a job starts), which is
// not in the project. It decodes its Base64 start argument (the service's ProxyClient as JSON),
// connects back through the IPC part's own client, reports one log line for each argument, a step
// each half second, holds while paused, ends on TerminateWorkflow, and otherwise sends a workflow
// result whose outputs are its arguments with their values upper-cased, then asks to end.
using System.Text;
using BraleVex.DataContract;
using BraleVex.DataContract.Robot;
using Newtonsoft.Json;
using Velrirex.Robot.Platform.IPCMigration.Adapter;
using Velrirex.Robot.Platform.IPCMigration.Models;

var client = JsonConvert.DeserializeObject<ProxyClient>(Encoding.UTF8.GetString(Convert.FromBase64String(args[0])));
var arguments = client.Arguments ?? new Dictionary<string, object>();
if (!string.IsNullOrEmpty(client.LargeArgumentsFile))
{
    foreach (var argument in JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(client.LargeArgumentsFile)))
    {
        arguments[argument.Key] = argument.Value;
    }
}

var running = new ManualResetEventSlim(true);
var ended = new CancellationTokenSource();
var confirmed = new TaskCompletionSource();
var adapter = new WcfNetTcpClientAdapter(client);
adapter.OnPauseEvent += running.Reset;
adapter.OnResumeEvent += running.Set;
adapter.OnTerminateWorkflowEvent += ended.Cancel;
adapter.OnCommunicationErrorEvent += ended.Cancel;
adapter.OnConfirmClientDoneEvent += () => confirmed.TrySetResult();
if (!adapter.WaitServerAvailable(30_000))
{
    return 2;
}
adapter.Connect();
adapter.SetConnectSucceed(client.ConnectId);

var exitCode = 0;
try
{
    foreach (var argument in arguments)
    {
        running.Wait(ended.Token);
        adapter.SendLogMessage(new LogObject { Level = LogLevel.Info, Type = LogType.LogActivity, Timestamp = DateTime.Now, Content = $"{argument.Key} = {argument.Value}" });
        adapter.ExecutingHeartbeat(client.ConnectId, client.ConnectId);
        await Task.Delay(500, ended.Token);
    }
    running.Wait(ended.Token);
    adapter.SendWorkflowResult(new WorkflowResultDto
    {
        ExitCode = 0,
        Outputs = arguments.Select(p => new OutputModel { Name = p.Key, Value = p.Value?.ToString().ToUpperInvariant() }).ToList()
    });
}
catch (OperationCanceledException)
{
    exitCode = 1;
}
adapter.RequestEnd();
await Task.WhenAny(confirmed.Task, Task.Delay(5000));
adapter.DisConnect();
return exitCode;
