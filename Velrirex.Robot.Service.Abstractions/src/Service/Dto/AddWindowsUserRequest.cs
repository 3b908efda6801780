/*
 * Adds a Windows user: the caller's name and sid go to the base, and User holds the account to
 * add.
 */
using Velrirex.Robot.Service.Abstractions.Model;

namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    public class AddWindowsUserRequest: UserRequestBase
    {
        public AddWindowsUserRequest(string windowsUserName, string sid,WindowsUser user): base(windowsUserName,sid){
            User = user;
        }

        public WindowsUser User { get; }
    }
}
