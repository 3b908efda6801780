/*
 * Maps each AgentAction value to the action class that carries it out, and builds that class by
 * reflection from the parsed options.
 */
using Velrirex.Robot.Common.Enums;

namespace Velrirex.Robot.Agent.Actions;

internal class ActionFactory
{
    private static readonly Dictionary<AgentAction, Type> ActionMap = new()
    {
        { AgentAction.Nothing, typeof(NothingAction) }, { AgentAction.RecordVideo, typeof(RecordVideoAction) },
        { AgentAction.RunExe, typeof(RunExeAction) },
    };

    public static BaseAction Create(Options opt)
    {
        if (!ActionMap.ContainsKey(opt.Action))
        {
            throw new NotSupportedException($"not support action:{opt.Action}");
        }

        // Activator picks the constructor that takes Options, so every mapped type needs one; each
        // action shown declares it public.
        return (BaseAction)Activator.CreateInstance(ActionMap[opt.Action], opt);
    }
}
