/*
 * Identifies a user by lower-cased Windows name, so contexts built from Admin and ADMIN are equal
 * and hash alike. A null name stays null.
 */
using System.Collections.Generic;

namespace Velrirex.Robot.Service.Abstractions.Worker
{
    public class UserContext
    {
        public UserContext(string windowsUserName)
        {
            WindowsUserName = windowsUserName?.ToLower();
        }

        public string WindowsUserName { get; private set; }

        public override bool Equals(object obj)
        {
            UserContext context = obj as UserContext;
            return context != null && WindowsUserName == context.WindowsUserName;
        }

        public override int GetHashCode()
        {
            return 1608887518 + EqualityComparer<string>.Default.GetHashCode(WindowsUserName);
        }

        /// <summary>
        /// Lower-cases the new name, which changes equality and the hash; a null name throws
        /// NullReferenceException.
        /// </summary>
        public void ReplaceUserName(string newUserName) {
            WindowsUserName = newUserName.ToLower();
        }
    }
}
