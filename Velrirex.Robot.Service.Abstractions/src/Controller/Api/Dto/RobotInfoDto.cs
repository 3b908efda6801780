/*
 * API-facing copy of the service layer's robot information: activation state, name, version,
 * machine code, SKU, worker name and connection state.
 */
using Velrirex.Robot.Service.Abstractions.Service.Dto;

namespace Velrirex.Robot.Service.Abstractions.Controller.Api.Dto
{
    public class RobotInfoDto
    {
        public RobotInfoDto()
        {
        }

        public RobotInfoDto(Service.Dto.RobotInfoDto info)
        {
            // A null info keeps the defaults, which are false for IsActivated and null for the
            // strings and for IsConnected.
            if (info != null)
            {
                this.IsActivated = info.IsActivated;
                this.Name = info.Name;
                this.Version = info.Version;
                this.MachineCode = info.MachineCode;
                this.Sku = info.Sku;
                this.WorkerName = info.WorkerName;
                this.IsConnected = info.IsConnected;
            }
        }

        public bool IsActivated { get; set; }

        public string Name { get; set; }

        public string Version { get; set; }

        public string MachineCode { get; set; }

        public string Sku { get; set; }

        public string WorkerName { get; set; }
        /// <summary>
        /// Nullable, so null stays distinct from false.
        /// </summary>
        public bool? IsConnected { get; set; }
    }
}
