/*
 * Picks, once per process, which implementations the three static manager properties expose: the
 * Linux managers on Linux, the fixed-value classes on Windows, and an exception on any other OS.
 */
using System;
using System.Runtime.InteropServices;
using Velrirex.Robot.Platform.Interface;
using Velrirex.Robot.Platform.Linux;

namespace Velrirex.Robot.Platform.Factory
{
    /// <summary>
    /// 用户管理器的实现工厂
    /// </summary>
    public class PlatformFactory
    {
        /// <summary>
        /// Private setters mean only the static constructor assigns these.
        /// </summary>
        public static ISessionManager SessionManager { get; private set; }
        public static IUserManager UserManager { get; private set; }
        public static ISystemManager SystemManager { get; private set; }

        /// <summary>
        /// Runs before first use of the type; if it throws, every later access fails with
        /// TypeInitializationException.
        /// </summary>
        static PlatformFactory()
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                UserManager = new Linux.UserManager();
                SessionManager = new Linux.SessionManager();
                SystemManager = new Linux.SystemManager();
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                SessionManager = new OsMockSessionManager();
                SystemManager = new OsMockSystemManager();
                UserManager = new OsMockUserManager();
            }
            else
                throw new PlatformNotSupportedException();
        }
    }
}
