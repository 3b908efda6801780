namespace BraleVex.DataContract
{
    /// <summary>
    /// 执行器工作流状态. It passes through the proxy unread.
    /// </summary>
    public class ExecutorData
    {
    }
}
