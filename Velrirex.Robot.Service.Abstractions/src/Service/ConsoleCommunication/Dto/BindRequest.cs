/*
 * Request to bind the robot to a console by bind key, sent with an activation flag, the SKU, the
 * console version and extra properties.
 */
using Velrirex.Robot.Common;
using System.Collections.Generic;

namespace Velrirex.Robot.Service.Abstractions.Service.ConsoleCommunication.Dto
{
    public class BindRequest
    {
        public string BindKey { get; set; }
        /// <summary>
        /// 绑定后是否激活机器人
        /// </summary>
        public bool IsActivate { get; set; }
        public Sku Sku { get; set; }
        public ConsoleVersion Version { get; set; }
        public Dictionary<string, string> Properties { get; set; }
    }
}
