/*
 * Input to ConsoleBase.Bind: a bind key, an activation flag, a SKU and whether the robot is
 * managed by the console.
 */
using Velrirex.Robot.Common;

namespace Velrirex.Robot.Service.Abstractions.ConsoleProxy.Dto
{
    public class ConsoleConnectDto
    {
        public string BindKey { get; set; }
        public bool IsActivate { get; set; }
        public Sku Sku { get; set; }

        public bool IsManagedByConsole { get; set; }
    }
}
