/*
 * Serializable payload carrying only the id of one job.
 */
using System;

namespace BraleVex.DataContract.Robot
{
    [Serializable]
    public class RunJobDto
    {
        public String JobId { get; set; }
    }
}
