/*
 * Collects the web addresses the robot opens or calls, and a helper that opens one in the system's
 * default handler. Some of the documentation addresses embed the lower-cased current culture name.
 * Properties on Urls rebuild their string on every read. The static readonly fields in Academy are
 * built once, when that nested type's statics are initialized, so they keep the culture that was
 * current at that moment.
 */
using System;
using System.Globalization;

namespace Velrirex.Robot.Common
{
    public class Urls
    {
        public static void SafeOpenUrl(string url)
        {
            try
            {
                // Chooses the launcher by operating system. On a platform that is none of the
                // three, nothing happens.
                if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Windows))
                {
                    using (System.Diagnostics.Process p = new System.Diagnostics.Process())
                    {
                        // Shell execution is required so that Windows passes a URL to its
                        // registered handler instead of treating it as a program to run. Disposing
                        // the Process object only releases the handle and leaves the opened
                        // program running.
                        p.StartInfo.UseShellExecute = true;
                        p.StartInfo.FileName = url;
                        p.Start();
                    }
                }
                else if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Linux))
                {
                    // The URL is wrapped in double quotes and passed to xdg-open as its argument.
                    System.Diagnostics.Process.Start("xdg-open", $"\"{url}\"");
                }
                else if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.OSX))
                {
                    // Passes the URL unquoted as the argument to "open".
                    System.Diagnostics.Process.Start("open", url);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Fixed API base addresses. The getters return the same constant on every call.
        /// </summary>
        public class Marketplace
        {
            public static string WorkflowApiUrl { get { return "https://marketservice.vendor.example/api/v1/Package"; } }
        }

        public class Console
        {
            public static string ApiUrl { get { return "https://api.vendor.example"; } }
            public static string SsoUrl { get { return "https://auth.vendor.example"; } }
        }

        /// <summary>
        /// The documentation addresses below insert Urls.Culture between the host and "/wiki".
        /// </summary>
        public class Academy
        {
            public const string VELRIREX_DOCUMENT_GUIDE_URL = @"https://academy.vendor.example/wiki";

            /// <summary>
            /// Built once, so a later change to CultureInfo.CurrentCulture does not reach these
            /// fields, unlike AcademyHelpUrl, which reads the culture on each call.
            /// </summary>
            public static readonly string ChromeExtensionDocument = @"https://academy.vendor.example/" + Urls.Culture + @"/wiki/Robot/Settings/extensions/ChromeExtension.md";
            public static readonly string FirefoxExtensionDocument = @"https://academy.vendor.example/" + Urls.Culture + @"/wiki/Robot/Settings/extensions/FirefoxExtension.md";
            public static readonly string JavaExtensionDocument = @"https://academy.vendor.example/" + Urls.Culture + @"/wiki/Robot/Settings/extensions/JavaExtension.md";
            public static readonly string Web360ExtensionDocument = @"https://academy.vendor.example/" + Urls.Culture + @"/wiki/Robot/Settings/extensions/360SE.md";
            public static readonly string EdgeExtensionDocument = @"https://academy.vendor.example/" + Urls.Culture + @"/wiki/Robot/Settings/extensions/EdgeExtension.md";
            public static readonly string WindowsUnlockExtensionDocument = @"https://academy.vendor.example/" + Urls.Culture + @"/wiki/Robot/Settings/extensions/WindowsUnlockService.md";
            public static readonly string Db2ExtensionDocument = @"https://academy.vendor.example/" + Urls.Culture + @"/wiki/Robot/Settings/extensions/DB2Extension.md";
            public static readonly string CitrixExtensionDocument = @"https://academy.vendor.example/" + Urls.Culture + @"/wiki/Robot/Settings/extensions/Citrix.md";
            public static readonly string RdpExtensionDocument = @"https://academy.vendor.example/" + Urls.Culture + @"/wiki/Robot/Settings/extensions/windowsrdpextension.md";
            public static readonly string OcrExtensionDocument = @"https://academy.vendor.example/" + Urls.Culture + @"/wiki/Robot/Settings/extensions/offlineOCR.md";

            public static readonly string ReleaseNote = @"https://academy.vendor.example/" + Urls.Culture + @"/wiki/ReleaseNotes.md";
            public static readonly string OsRepair = @"https://academy.vendor.example/" + Urls.Culture + @"/wiki/answers/troubleshooting/os.md";
            public static readonly string DocumentsUrl = @"https://academy.vendor.example/" + Urls.Culture + @"/wiki/Reference/Robot/aboutRobot.md";
            public static readonly string LessonsUrl = @"https://academy.vendor.example/learn";
        }


        /// <summary>
        /// A const with no culture segment, unlike the culture-aware help addresses below.
        /// </summary>
        public const string AcademyUrl = "https://academy.vendor.example/wiki/Index.md";

        /// <summary>
        /// Lower-cases the current culture name, for example "zh-CN" to "zh-cn". The invariant
        /// culture has an empty name, which leaves an empty path segment.
        /// </summary>
        private static string Culture { get { return CultureInfo.CurrentCulture.Name.ToLower(); } }

        public static string AcademyCourseUrl
        {
            get
            {
                return "https://academy.vendor.example/learn/course-detail/1";
            }
        }

        public static string AcademyHelpUrl
        {
            get
            {
                // Reads the current culture every time, so the address follows culture changes
                // made while the program runs.
                return @"https://academy.vendor.example/" + Culture + @"/wiki/Robot/aboutRobot.md";
            }
        }

        public static string OfficialUrl
        {
            get
            {
                return "https://www.vendor.example";
            }
        }

        public static string AcademyActivateUrl
        {
            get
            {
                return @"https://academy.vendor.example/" + Culture + @"/wiki/Robot/license.md";
            }
        }

        public static string CommunityConsoleUrl
        {
            get
            {
                // 使用社区版本
                return "https://console.vendor.example/";
            }
        }

        public static string CommunityConsoleApiUrl
        {
            get
            {
                return "https://platform.vendor.example";
            }
        }

        /// <summary>
        /// 流程包源静态索引地址
        /// </summary>
        public static string MarketplaceWorkflowSourceUrl
        {
            get
            {
                return "https://marketservice.vendor.example/workflow/v3/index.json";
            }
        }

        public static string ConsoleGenerateCron
        {
            get
            {
                return "https://console.vendor.example/lib/cron/";
            }
        }

        /// <summary>
        /// The language segment is fixed here instead of taken from Culture.
        /// </summary>
        public static string AcademyReleaseNoteUrl
        {
            get
            {
                return "https://academy.vendor.example/zh-cn/wiki/ReleaseNotes.md";
            }
        }

        /// <summary>
        /// Robot官网介绍
        /// </summary>
        public const string VelrirexRobotUrl = "https://www.vendor.example/robot";

        /// <summary>
        /// V1 默认的Console Api Url
        /// </summary>
        public const string DefaultV1ConsoleApiUrl = "https://api.vendortech.example";
    }
}
