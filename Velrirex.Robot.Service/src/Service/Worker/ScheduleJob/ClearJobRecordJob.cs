/*
 * Scheduled worker job that calls ClearLimitJob on the service center's job record service.
 */
using Velrirex.Robot.Service.Abstractions.Worker;

namespace Velrirex.Robot.Service.Worker.ScheduleJob
{
    public sealed class ClearJobRecordJob : WorkerJobBase
    {
        private readonly IServiceCenter _serviceCenter;

        public ClearJobRecordJob(string jobKeyId, IServiceCenter serviceCenter) : base(jobKeyId, serviceCenter)
        {
            _serviceCenter = serviceCenter;
        }

        public override void Execute()
        {
            // The null-conditional calls make the job do nothing when the center or its job record
            // service is missing.
            _serviceCenter?.JobRecordService?.ClearLimitJob();
        }
    }
}
