/*
 * Request to store a user's configuration. The caller's name and sid go to UserRequestBase, and
 * Config holds the model to save, unset until assigned.
 */
using Velrirex.Robot.Common;
using Velrirex.Robot.Service.Abstractions.Entity;
using Velrirex.Robot.Service.Abstractions.Model;
using Velrirex.Robot.Service.Abstractions.Service.Dto;

namespace Velrirex.Robot.Service.Abstractions.Service.Config.Dto
{
    public class SaveUserConfigRequest : UserRequestBase
    {
        public UserConfigModel Config { get; set; }

        public SaveUserConfigRequest(string windowsUserName, string sid) : base(windowsUserName, sid)
        {
        }
    }
}
