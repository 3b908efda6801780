/*
 * License SKUs with fixed numbers; the values 5 to 7 are unassigned.
 */
namespace Velrirex.Console.ClusterServices.RobotService.Enums
{
    public enum RpaLicenseSku
    {
        Community = 1,
        Enterprise=2,
        Enterprise_basic=3,
        Enterprise_pro=4,
        Enterprise_Floating=8,
    }
}
