/*
 * User profile returned by ConsoleApiBase.GetUserInfo: id, name, avatar address, email, phone
 * number and a string map of extra user fields.
 */
using System.Collections.Generic;

namespace Velrirex.Robot.Service.Abstractions.ConsoleProxy.Dto
{
    public class GetUserInfoResponse
    {
        public string UserId { get; set; }
        public string UserName { get; set; }
        public string AvatarUrl { get; set; }
        public string Email { get; set; }
        public Dictionary<string, string> UserExtensionInfo { get; set; }
        public string PhoneNumber { get; set; }
    }
}
