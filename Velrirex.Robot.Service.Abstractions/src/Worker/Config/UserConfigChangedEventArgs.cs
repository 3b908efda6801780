/*
 * Event data for a user configuration change, holding the configuration before and after; both are
 * set once in the constructor.
 */
using Velrirex.Robot.Common;
using System;

namespace Velrirex.Robot.Service.Abstractions.Worker.Config
{
    public class UserConfigChangedEventArgs : EventArgs
    {
        public UserConfigChangedEventArgs(UserConfig origin, UserConfig current)
        {
            Origin = origin;
            Current = current;            
        }

        public UserConfig Origin { get;  }
        public UserConfig Current { get;  }
    }
}
