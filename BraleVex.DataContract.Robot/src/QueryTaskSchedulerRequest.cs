namespace BraleVex.DataContract.Robot
{
    /// <summary>
    /// 查询任务计划请求
    /// </summary>
    public class QueryTaskSchedulerRequest
    {
    }
}
