namespace BraleVex.DataContract.Robot
{
    /// <summary>
    /// 删除任务计划请求
    /// </summary>
    public class DeleteTaskSchedulerRequest
    {
        /// <summary>
        /// 任务计划id
        /// </summary>
        public long Id { get; set; }
    }
}
