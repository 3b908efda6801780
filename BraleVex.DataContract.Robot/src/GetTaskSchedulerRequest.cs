namespace BraleVex.DataContract.Robot
{
    /// <summary>
    /// 获取任务计划请求
    /// </summary>
    public class GetTaskSchedulerRequest
    {
        /// <summary>
        /// 任务计划id
        /// </summary>
        public long Id { get; set; }
    }
}
