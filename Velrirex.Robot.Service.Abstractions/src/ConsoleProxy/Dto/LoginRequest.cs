/*
 * Login input for ConsoleApiBase.Login: account, password and a string map of extra properties.
 */
using System.Collections.Generic;

namespace Velrirex.Robot.Service.Abstractions.ConsoleProxy.Dto
{
    public class LoginRequest
    {
        public string Account { get; set; }
        public string Password { get; set; }
        public Dictionary<string, string> Properties { get; set; }
    }
}
