/*
 * Plain model holding a Linux user's name and numeric uid as strings; only this assembly can
 * construct it.
 */
namespace Velrirex.Robot.Platform.Linux.Models;

public class LinuxUserIdentityModel
{
    internal LinuxUserIdentityModel() { }
    internal LinuxUserIdentityModel(string userName, string uid)
    {
        UserName = userName;
        Uid = uid;
    }

    public string UserName { get; set; }
    public string Uid { get; set; }
}
