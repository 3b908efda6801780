/*
 * Holds the tags, company and department to update on a device; both ids may be null.
 */
namespace Velrirex.Console.ClusterServices.RobotService.DTO.Request
{
    public class UpdateDeviceRequestDTO
    {
        public string DeviceTags { get; set; }

        public Guid? CompanyId { get; set; }

        public Guid? DepartmentId { get; set; }
    }
}
