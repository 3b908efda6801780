namespace Velrirex.Robot.Common.Enums
{
    /// <summary>
    /// None stands for no agent action requested.
    /// </summary>
    public enum AgentAction
    {
        None,
        RecordVideo,
        RunExe
    }
}
