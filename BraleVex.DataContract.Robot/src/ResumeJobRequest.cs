using System;

namespace BraleVex.DataContract.Robot
{
    /// <summary>
    /// 恢复作业
    /// </summary>
    [Serializable]
    public class ResumeJobRequest
    {
        /// <summary>
        /// User on whose behalf the job is resumed.
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 需要恢复的作业标识
        /// </summary>
        public string JobId { get; set; }
    }
}
