using System;

namespace BraleVex.DataContract.Robot
{
    /// <summary>
    /// 暂停作业
    /// </summary>
    [Serializable]
    public class PauseJobRequest
    {
        /// <summary>
        /// User on whose behalf the job is paused.
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 需要暂停的作业标识
        /// </summary>
        public String JobId { get; set; }
    }
}
