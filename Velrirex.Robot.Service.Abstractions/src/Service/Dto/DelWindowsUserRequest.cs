/*
 * Removes a Windows user; UserName is set once in the constructor and names the account to delete.
 */
namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    public class DelWindowsUserRequest: UserRequestBase
    {
        public DelWindowsUserRequest(string windowsUserName, string sid, string userName) : base(windowsUserName, sid){
            this.UserName = userName;
        }

        public string UserName { get; }
    }
}
