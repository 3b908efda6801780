/*
 * Holds a console binding setup: connection string, console version, robot id and extra key-value
 * properties, each unset until assigned.
 */
using Velrirex.Robot.Common;
using System.Collections.Generic;

namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    public class BindConfigDto
    {
        public string ConnectionString { get; set; }
        public ConsoleVersion ConsoleVersion { get; set; }
        public string RobotId { get; set; }
        public Dictionary<string, string> Properties { get; set; }
    }
}
