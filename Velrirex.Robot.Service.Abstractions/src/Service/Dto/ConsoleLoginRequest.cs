/*
 * Carries console login details: API and authentication URLs, account, password and whether to
 * keep it, plus console version, properties and a session id. All properties start unset, so
 * SavePassword defaults to false.
 */
using Velrirex.Robot.Common;
using System.Collections.Generic;

namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    public class ConsoleLoginRequest: UserRequestBase
    {
        public ConsoleLoginRequest(string windowsUserName, string sid): base(windowsUserName,sid){
        }
        public string ApiUrl { get; set; }
        public string AuthenticationUrl { get; set; }
        public string Account { get; set; }
        public string Password { get; set; }

        public bool SavePassword { get; set; }

        public Dictionary<string, string> Properties { get; set; }
        public ConsoleVersion ConsoleVersion { get; set; }

        public string SessionId { get; set; }
    }
}
