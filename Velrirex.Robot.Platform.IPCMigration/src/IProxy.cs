/*
 * Declares one termination call whose connection id argument callers may omit.
 */
namespace Velrirex.Robot.Platform.IPCMigration
{
    public interface IProxy
    {
        void TerminateWorkflow(string connectedId = "");
    }
}
