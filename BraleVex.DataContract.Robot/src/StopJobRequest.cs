/*
 * Serializable request naming the job to stop and the requesting user.
 */
using System;

namespace BraleVex.DataContract.Robot
{
    [Serializable]
    public class StopJobRequest
    {
        public string UserName { get; set; }
        /// <summary>
        /// 需要停止的作业标识
        /// </summary>
        public String JobId { get; set; }
    }
}
