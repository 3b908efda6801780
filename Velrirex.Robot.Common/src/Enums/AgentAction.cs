namespace Velrirex.Robot.Common.Enums
{
    /// <summary>
    /// Nothing stands for no agent action requested.
    /// </summary>
    public enum AgentAction
    {
        Nothing,
        RecordVideo,
        RunExe
    }
}
