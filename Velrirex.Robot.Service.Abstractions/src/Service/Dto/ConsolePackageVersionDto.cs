/*
 * One version of a console package: id, version text, remark and parameters held as a string.
 */
namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    public class ConsolePackageVersionDto
    {
        public string Id { get; set; }
        public string Version { get; set; }
        public string Remark { get; set; }
        public string Parameters { get; set; }
    }
}
