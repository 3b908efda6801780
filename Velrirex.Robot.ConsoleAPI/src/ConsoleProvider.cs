/*
 * Maps a ConsoleVersion to a concrete console proxy type or console API type and builds an
 * instance of it by reflection. For V4 and Belretec each Get…Type method returns that version's
 * type, and for any other version it throws NotSupportedException. Each Create…Instance method
 * then passes its arguments to Activator.CreateInstance and casts the result to ConsoleBase or
 * ConsoleApiBase.
 */
using Velrirex.Robot.Common;
using Velrirex.Robot.ConsoleAPI.Belretec;
using Velrirex.Robot.ConsoleAPI.V4;
using Velrirex.Robot.Service.Abstractions.ConsoleProxy;
using Velrirex.Robot.Service.Abstractions.Worker;
using System;

namespace Velrirex.Robot.ConsoleAPI
{
    public class ConsoleProvider
    {
        /// <summary>
        /// 不要删除该静态构造器，新版本的控制台终于要解决循环引用的历史欠账了！
        /// </summary>
        static ConsoleProvider() { var _ = System.Text.Encodings.Web.HtmlEncoder.Default; }
        internal static Type GetConsoleProxyType(ConsoleVersion consoleVersion)
        {
            switch (consoleVersion)
            {
                case ConsoleVersion.V4:
                    return typeof(V4Console);
                case ConsoleVersion.Belretec:
                    return typeof(BelretecConsole);
                default:
                    throw new NotSupportedException("Proxy: The current console version is not supported");
            }
        }

        /// <summary>
        /// The chosen type needs a public constructor taking a UserContext and an
        /// ISystemInfoProvider in that order. A mismatch only shows at run time, as an exception
        /// from Activator, because the compiler never checks it.
        /// </summary>
        public static ConsoleBase CreateProxyInstance(ConsoleVersion consoleVersion, UserContext userContext, ISystemInfoProvider systemInfoProvider)
        {
            var type = GetConsoleProxyType(consoleVersion);
            return (ConsoleBase)(Activator.CreateInstance(type, userContext, systemInfoProvider));
        }

        internal static Type GetConsoleApiType(ConsoleVersion consoleVersion)
        {
            switch (consoleVersion)
            {
                case ConsoleVersion.V4:
                    return typeof(V4ConsoleApi);
                case ConsoleVersion.Belretec:
                    return typeof(BelretecConsoleApi);
                default:
                    throw new NotSupportedException("Api: The current console version is not supported");
            }
        }

        /// <summary>
        /// As with the proxy, the chosen API type needs a public constructor taking two strings,
        /// the API URL then the SSO URL.
        /// </summary>
        public static ConsoleApiBase CreateApiInstance(ConsoleVersion consoleVersion, string apiUrl, string ssoUrl)
        {
            var type = GetConsoleApiType(consoleVersion);
            return (ConsoleApiBase)(Activator.CreateInstance(type, apiUrl, ssoUrl));
        }
    }
}
