/*
 * Base for the agent's actions: Program calls CheckValid and then awaits Run, and Stop does
 * nothing by default.
 */
namespace Velrirex.Robot.Agent.Actions;

internal abstract class BaseAction
{
    protected readonly Options Option;

    protected BaseAction(Options opt)
    {
        Option = opt;
    }

    public abstract Task Run();

    public virtual Task Stop()
    {
        return Task.CompletedTask;
    }

    public virtual void CheckValid()
    {
    }
}
