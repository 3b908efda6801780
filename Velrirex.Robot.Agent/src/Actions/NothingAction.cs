/*
 * The default action, which completes at once and does nothing.
 */
namespace Velrirex.Robot.Agent.Actions;

internal class NothingAction : BaseAction
{
    public NothingAction(Options opt) : base(opt)
    {
    }

    public override Task Run()
    {
        return Task.CompletedTask;
    }
}
