/*
 * Runs the agent dll as a child "dotnet" process and judges it only by its exit code and, for
 * RunExe with a named pipe, by the JSON lines it writes to that pipe. StartAgent redirects all
 * three streams and drains stdout and stderr in the background. RunAgent waits for the exit. The
 * pipe test creates the inbound pipe server before it starts the agent, so the agent finds the
 * server when it connects. It then reads messages until the agent closes its end.
 */
using System.Diagnostics;
using System.IO.Pipes;
using Newtonsoft.Json;
using Velrirex.Robot.Agent.Models;
using Xunit;

namespace Velrirex.Robot.Tests;

/// <summary>
/// Runs the agent program as its callers do: a process with a command line, judged by its exit code.
/// </summary>
public class AgentTests
{
    /// <summary>
    /// The agent dll must be copied into the test output folder, beside this assembly.
    /// </summary>
    internal static readonly string AgentDll = Path.Combine(AppContext.BaseDirectory, "Velrirex.Robot.Agent.dll");

    internal static Process StartAgent(params string[] args)
    {
        var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true, RedirectStandardInput = true };
        info.ArgumentList.Add(AgentDll);
        foreach (var arg in args) info.ArgumentList.Add(arg);
        var process = Process.Start(info)!;
        // Reading both redirected streams asynchronously, with handlers that discard each line,
        // keeps the agent's writes from blocking once a pipe buffer fills.
        process.OutputDataReceived += (_, _) => { };
        process.ErrorDataReceived += (_, _) => { };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        return process;
    }

    internal static int RunAgent(params string[] args)
    {
        using var process = StartAgent(args);
        // A hung agent fails the test after 60 s instead of stalling the whole run.
        Assert.True(process.WaitForExit(60_000), "agent did not exit");
        return process.ExitCode;
    }

    [Fact]
    public void Nothing_ExitsZero()
    {
        Assert.Equal(0, RunAgent("-a", "Nothing"));
    }

    [Fact]
    public async Task RunExe_WithPipe_SendsProcessInfoAndLines_AndExitsWithChildCode()
    {
        var pipeName = "agent-test-" + Guid.NewGuid().ToString("N");
        using var server = new NamedPipeServerStream(pipeName, PipeDirection.In);
        // The braces keep "-c ..." from being parsed as an option of its own, which is the parse
        // failure the theory below expects.
        using var agent = StartAgent("-a", "RunExe", "--exeFilePath", "/bin/sh",
            "--exeArguments", "{-c \"echo first line; echo second line; exit 3\"}", "--namedPipeName", pipeName);
        await server.WaitForConnectionAsync().WaitAsync(TimeSpan.FromSeconds(60));
        using var reader = new StreamReader(server);
        var messages = new List<PipeMessage>();
        string line;
        // ReadLineAsync gives null once the agent closes its end, which ends the loop; each line
        // holds one PipeMessage.
        while ((line = await reader.ReadLineAsync()) != null)
        {
            messages.Add(JsonConvert.DeserializeObject<PipeMessage>(line));
        }

        Assert.True(agent.WaitForExit(60_000));
        Assert.Equal(3, agent.ExitCode);
        // One ProcessInfo message, then one Log message per echo, and the shell's "exit 3" passed
        // through as the agent's exit code.
        Assert.Equal(3, messages.Count);
        Assert.Equal(PipeMessageType.ProcessInfo, messages[0].Type);
        var info = JsonConvert.DeserializeObject<PipeMessage.ProcessInfo>(messages[0].Body);
        Assert.True(info.ProcessId > 0);
        Assert.False(string.IsNullOrEmpty(info.ProcessName));
        Assert.Equal(new[] { "first line", "second line" }, messages.Skip(1).Select(m => m.Body));
        Assert.All(messages.Skip(1), m => Assert.Equal(PipeMessageType.Log, m.Type));
    }

    [Fact]
    public void RunExe_WithoutPipe_LargeOutput_ExitsWithChildCode()
    {
        // More output than a pipe buffer holds: the child must not block on it.
        Assert.Equal(3, RunAgent("-a", "RunExe", "--exeFilePath", "/bin/sh",
            "--exeArguments", "{-c \"head -c 300000 /dev/zero | tr '\\\\0' x; exit 3\"}"));
    }

    [Theory]
    [InlineData("-a", "RunExe")]                      // CheckValid: no --exeFilePath
    [InlineData("-a", "nothing")]                     // parse failure: values are case-sensitive
    [InlineData("-a", "RunExe", "--exeArguments", "-c x")] // parse failure: an argument taken for an option
    [InlineData("-a", "RecordVideo", "--ffmpegPath", "/no/ffmpeg", "--recordVideoOutputFileName", "v.mp4")] // CheckValid: no ffmpeg there
    public void OptionErrors_ExitWithOptionErrorCode(params string[] args)
    {
        // The process exit code keeps only the low 8 bits, so -7 reads as 256 - 7 = 249.
        Assert.Equal(249, RunAgent(args)); // -7 on Linux
    }
}
