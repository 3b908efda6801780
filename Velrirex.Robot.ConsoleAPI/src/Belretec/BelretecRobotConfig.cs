/*
 * Holds the four settings a BelretecRobot needs; ToString prints all of them, the supplier key
 * included, on one semicolon-separated line.
 */
namespace Velrirex.Robot.ConsoleAPI.Belretec
{
    /// <summary>
    /// Connection settings for BelretecRobot.
    /// </summary>
    public class BelretecRobotConfig
    {
        public string ApiUrl { get; set; }
        public string RobotId { get; set; }
        public string SupplierCode { get; set; }
        public string SupplierKey { get; set; }

        public override string ToString()
        {
            return $"Api={ApiUrl};Id={RobotId};SupplierCode={SupplierCode};SupplierKey={SupplierKey}";
        }
    }
}
