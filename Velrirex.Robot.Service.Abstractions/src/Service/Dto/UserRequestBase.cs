/*
 * Base for requests made on behalf of a Windows user, with the user name and sid fixed at
 * construction.
 */
using System;
using Velrirex.Robot.Service.Abstractions.Worker;

namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    /// <summary>
    /// 用户身份请求类基类
    /// </summary>
    public class UserRequestBase
    {
        public UserRequestBase(string windowsUserName, string sid)
        {
            WindowsUserName = windowsUserName;
            Sid = sid;
        }

        public string WindowsUserName { get; }
        public string Sid { get; }
        
        public bool UseRandomActivateWorker { get; set; }

        /// <summary>
        /// The name is lowercased before the UserContext is built, and a null name stays null.
        /// </summary>
        public UserContext GetContext()
        {
            return new UserContext(WindowsUserName?.ToLower());
        }
    }
}
