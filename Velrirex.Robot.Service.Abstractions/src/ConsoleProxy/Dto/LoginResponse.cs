/*
 * Result of Login and the value ThirdLogin takes and returns. It extends RefreshTokenResponse's
 * token data with API and authentication addresses, account, password and properties.
 */
using System.Collections.Generic;

namespace Velrirex.Robot.Service.Abstractions.ConsoleProxy.Dto
{
    public class LoginResponse : RefreshTokenResponse
    {
        public string ApiUrl { get; set; }
        public string AuthenticationUrl { get; set; }
        public string Account { get; set; }
        public string Password { get; set; }
        public Dictionary<string, string> Properties { get; set; }
    }
}
