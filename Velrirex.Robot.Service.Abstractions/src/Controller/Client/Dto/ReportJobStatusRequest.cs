/*
 * Wraps one JobModel whose status is being reported.
 */
using Velrirex.Robot.Service.Abstractions.Model;

namespace Velrirex.Robot.Service.Abstractions.Controller.Client.Dto
{
    public class ReportJobStatusRequest
    {
        public JobModel JobModel { get; set; }
    }
}
