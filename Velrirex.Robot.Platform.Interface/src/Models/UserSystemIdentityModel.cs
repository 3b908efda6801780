/*
 * Pairs a user name with a uid; the parameterless constructor leaves both null until they are set.
 */
namespace Velrirex.Robot.Platform.Interface.Models;

public class UserSystemIdentityModel
{
    public string UserName { get; set; }
    public string Uid { get; set; }

    public UserSystemIdentityModel() { }

    public UserSystemIdentityModel(string userName, string uid)
    {
        UserName = userName;
        Uid = uid;
    }
}
