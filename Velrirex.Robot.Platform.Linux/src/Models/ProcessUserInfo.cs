/*
 * Internal pair of user name and uid for a process's owner.
 */
namespace Velrirex.Robot.Platform.Linux.Models;

internal class ProcessUserInfo
{
    public string UserName { get; set; }
    public string Uid { get; set; }
}
