/*
 * Command-line options bound by the CommandLine parser; each action reads only the options it
 * needs.
 */
#region

using CommandLine;
using Velrirex.Robot.Common.Enums;

#endregion

namespace Velrirex.Robot.Agent;

public class Options
{
    [Option('a', "action", Default = AgentAction.Nothing)]
    public AgentAction Action { get; set; }

    [Option("executorProcessId")] public int? ExecutorProcessId { get; set; }

    [Option("ffmpegPath")] public string FfmpegPath { get; set; }

    [Option("recordVideoOutputFileName")] public string RecordVideoOutputFileName { get; set; }

    [Option("recordSubtitleFileName")] public string? RecordSubtitleFileName { get; set; }

    /// <summary>
    /// Zero, the default, means no frame rate is passed to ffmpeg.
    /// </summary>
    [Option("recordFramerate")] public uint RecordFramerate { get; set; }

    [Option("recordCrf")] public uint? RecordCrf { get; set; } = null;

    [Option("exeFilePath")] public string? ExeFilePath { get; set; }
  [Option("namedPipeName")] public string? NamedpipeName { get; set; }

    [Option("exeArguments")] public string? ExeArguments { get; set; } // {arg1 arg2}

    /// <summary>
    /// Wraps ExeArguments in braces on the property itself, then formats the options back into a
    /// command line; the braces keep the arguments as one value, which RunExeAction unwraps.
    /// </summary>
    public override string ToString()
    {
        if (ExeArguments != null)
        {
            ExeArguments = "{" + ExeArguments + "}";
        }

        return Parser.Default.FormatCommandLine(this);
    }
}
