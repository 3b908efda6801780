namespace Velrirex.Robot.Workflow.Package;
/// <summary>
/// 方向
/// </summary>
public enum Direction
{
    //
    // 摘要:
    //     输入类型
    In = 0,
    //
    // 摘要:
    //     输出类型
    Out = 1,
    /// <summary>
    /// InOut and Property carry no summary; values are fixed and must not be renumbered.
    /// </summary>
    InOut = 2,
    Property = 3
}
