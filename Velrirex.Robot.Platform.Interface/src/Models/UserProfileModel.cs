/*
 * Holds a user's uid, name and home path; ToString prints only the uid and home path.
 */
namespace Velrirex.Robot.Platform.Interface.Models;

public class UserProfileModel
{
    public string Uid { get; set; }
    public string UserName { get; set; }
    public string HomePath { get; set; }

    public override string ToString() => $"{Uid}:{HomePath}";
}
