/*
 * Request to bind the robot to a console. Beyond the caller's name and sid, it carries the console
 * API URL, robot id, connection string, Sku and free-form properties, all unset until assigned.
 */
using Velrirex.Robot.Common;
using Velrirex.Robot.Service.Abstractions.Entity;
using System.Collections.Generic;

namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    public class BindToConsoleRequest : UserRequestBase
    {
        public BindToConsoleRequest(string windowsUserName, string sid) : base(windowsUserName, sid)
        {
        }

        public string ConsoleApiUrl { get; set; }

        public string RobotId { get; set; }

        public string ConnectionString { get; set; }

        public Sku Sku { get; set; }
        public Dictionary<string, string> Properties { get; set; }
    }
}
