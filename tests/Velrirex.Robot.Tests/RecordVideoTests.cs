/*
 * Runs the agent's RecordVideo action with ffmpeg and measures each result with ffprobe. Record
 * builds the arguments both cases share and appends the ones particular to each case. One case
 * ends the recording when a given executor process exits; the other ends it by writing q to the
 * agent's standard input. Each test deletes its output file at the end.
 */
using System.Diagnostics;
using System.Globalization;
using Xunit;
using static Velrirex.Robot.Tests.AgentTests;

namespace Velrirex.Robot.Tests;

/// <summary>
/// Records the X display in $DISPLAY (Xvfb under .ci/run) with the agent, as its callers start it.
/// </summary>
public class RecordVideoTests
{
    private static string[] Record(string output, params string[] more) =>
        new[] { "-a", "RecordVideo", "--ffmpegPath", "/usr/bin/ffmpeg", "--recordVideoOutputFileName", output,
            "--recordFramerate", "10" }.Concat(more).ToArray();

    private static double Duration(string file)
    {
        // ffprobe prints only the container's duration in seconds as a bare number, which is
        // parsed with the invariant culture.
        var info = new ProcessStartInfo("ffprobe", $"-v error -show_entries format=duration -of csv=p=0 \"{file}\"") { RedirectStandardOutput = true };
        using var probe = Process.Start(info)!;
        var text = probe.StandardOutput.ReadToEnd().Trim();
        probe.WaitForExit();
        return double.Parse(text, CultureInfo.InvariantCulture);
    }

    [Fact]
    public void RecordsUntilExecutorExits()
    {
        var output = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".mp4");
        using var executor = Process.Start("sleep", "3");
        // A three-second sleep process serves as the executor. The agent must return 0, and only
        // after that process has exited.
        Assert.Equal(0, RunAgent(Record(output, "--recordCrf", "28", "--executorProcessId", executor.Id.ToString())));
        Assert.True(executor.HasExited);
        Assert.True(Duration(output) > 0);
        File.Delete(output);
    }

    [Fact]
    public void WithoutExecutor_QOnStandardInput_EndsRecording()
    {
        var output = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".mp4");
        using var agent = StartAgent(Record(output));
        // Records for about two seconds before q is written to standard input.
        Thread.Sleep(2000);
        agent.StandardInput.Write('q');
        agent.StandardInput.Flush();
        Assert.True(agent.WaitForExit(60_000), "agent did not exit");
        Assert.Equal(0, agent.ExitCode);
        Assert.True(Duration(output) > 0);
        File.Delete(output);
    }
}
