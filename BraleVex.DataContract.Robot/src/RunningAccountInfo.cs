namespace BraleVex.DataContract.Robot
{
    /// <summary>
    /// 执行账户信息. It is handed to the executor unread.
    /// </summary>
    public class RunningAccountInfo
    {
    }
}
