/*
 * Robot privilege levels with values 0, 1, 4 and 8; no member has value 2.
 */
namespace Velrirex.Robot.Common.Enums
{
    /// <summary>
    /// 机器人权限
    /// </summary>
    public enum Privilege
    {
        Unknown = 0,
        User = 1,
        Administrator = 1 << 2,
        System = 1 << 3
    }
}
