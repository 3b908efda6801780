/*
 * Serializable request carrying only the id of one job.
 */
using System;

namespace BraleVex.DataContract.Robot
{
    [System.Serializable]
    public class GetJobStatusRequest
    {
        public String JobId { get; set; }
    }
}
