/*
 * Gathers shared constants for the robot processes: executable and process names, local pipe and
 * TCP endpoints, folder and file names, log and database names, paging defaults and startup
 * parameter names. Nested classes group related constants so callers write names such as
 * Consts.Database.JobRecordDbFileName. The one piece of mutable state is CurrentModule, a
 * write-once static. It must be assigned before it is read, or the getter throws.
 */
using Velrirex.Robot.Common.Enums;
using System;
using System.Security.Principal;

namespace Velrirex.Robot.Common
{
    public static class Consts
    {
        public const string ProductName = "Velrirex Robot";
        /// <summary>
        /// 当前可执行文件名称
        /// </summary>
        public const string MonitorExecutionFileName = "Robot.exe";
        public const string ServiceExecutionProcessName = "Velrirex.Robot.Service";
        /// <summary>
        /// Built from the process name, so the file name is always the process name plus ".exe".
        /// PathInfos.RelativeServicePath spells the same file name out literally, so a rename has
        /// to change both places.
        /// </summary>
        public const string ServiceExecutionFileName = ServiceExecutionProcessName + ".exe";
        public const string ExecutorExecutionFileName = "Velrirex.Executor.exe";
        public const string AgentExecutionFileName = "Velrirex.Robot.Agent.exe";

        /// <summary>
        /// Evaluates to "Velrirex Robot Service".
        /// </summary>
        public const string ServiceName = ProductName + " Service";

        public const string NamedPipeHost = "net.pipe://localhost/VelrirexRobot";

        /// <summary>
        /// monitor与service通信的PIPE端口
        /// </summary>
        public const string NamedPipeEndpointAddress = "Robot_6ca383af-84d6-4d69-ada3-3e898efd79b7";

        /// <summary>
        /// service与job executor通信的TCP端口
        /// </summary>
        public const string NetTcpEndpointAddress = "net.tcp://127.0.0.1:7002";

        /// <summary>
        /// job executor之间连接通信的TCP端口，此服务之存在用户agent进程中
        /// </summary>
        public const string NetTcpEndpointPerUserHost = "net.tcp://127.0.0.1";
        public const int NetTcpEndpointPerUserPort = 7003;

        #region Folder & File Path

        public const string UploaderFolder = "uploader";
        /// <summary>
        /// The same "data" folder name is written out literally in
        /// PathInfos.GetDbPathByProfilePath, so changing it here does not move that path.
        /// </summary>
        public const string DbFolder = "data";
        public const string DbFileName = ".robot";

        #endregion

        public const string DefaultPackageVersion = "1.0.0";

        #region RobotHttpApi
        public const string WebApiNamedPipeName = "RobotPipe_a80f08d5-c2ca-45e8-99c2-a1cf494733e4";
        public const string WebApiConfigFileName = "httpapi";
        /// <summary>
        /// Declared as short, so any port set here has to stay at or below 32767. The doc comment
        /// on ServiceRunParameterName.WebApiPort says a different port can be given at startup with
        /// -p.
        /// </summary>
        public const short WebApiDefaultPort = 6001;
        #endregion

        /// <summary>
        /// API 分页返回数据 默认页码 
        /// </summary>
        public const int DefaultPageIndex = 1;

        /// <summary>
        /// API 分页返回数据 默认每页数据数量 
        /// </summary>
        public const int DefaultPageSize = Int32.MaxValue;

        #region Job Log
        public const string LocalPackageLogFolderName = "local";
        public const string ConsolePackageLogFolderName = "console";
        public const string MarketPackageLogFolderName = "marketplace";

        public const string DgsLogFolderName = "dgs";

        public const string DefaultVersionFolderName = "default";
        public const string JobLogScreenshotFolderName = "Screenshots";
        public const string JobLogBusinessSuffix = "-businesslog";
        #endregion 
        /// <summary>
        /// An unsigned value, so it cannot be negative.
        /// </summary>
        public const uint ScreenshotCompressionRatio = 50;
        public const int DefaultExecutorTimeout = 30;

        /// <summary>
        /// WindowsUser Monitor向Service发送心跳间隔
        /// </summary>
        public const int HeartBeatIntervalSec = 5;

        #region Database
        /// <summary>
        /// Holds only constants, used through the type name, as in
        /// Consts.Database.TaskSchedulerDbFileName.
        /// </summary>
        public class Database
        {
            public const string TaskSchedulerDbFileName = "ts";
            public const string JobRecordDbFileName = "jr";
            public const string LocalPackageDbFileName = "lp";
            public const string ConsoleInfoDbFileName = "crr";
            public const string ShortcutDbFileName = "sc";
        }
        public const string DefaultUserWorkerName = "DefaultWorker_935edc6c-ba8a-49db-91e8-1ace2f6b21e4";

        #region Db Log
        /// <summary>
        /// 数据库日志 日志记录限制最大数量
        /// 当到达该阈值后，将触发删除操作
        /// </summary>
        public const int MaxJobRecordCount = 11000;
        /// <summary>
        /// 数据库日志 日志清除后满足该阈值时将限制结果
        /// </summary>
        public const int JobRecordCountThreshold = 10000;
        /// <summary>
        /// 当日志清除时， 删除多少条日志
        /// </summary>
        public const int JobRecordLimitCleanCount = 1000;
        #endregion
        #endregion

        #region 规范化请求
        /// <summary>
        /// Field names that requests can sort by, kept as strings so they can be compared with
        /// request text.
        /// </summary>
        public class OrderByField
        {
            public const string JobRecordStartTime = "JobRecordStartTime";
            public const string Id = "Id";
        }
        #endregion
        #region Marketplace
        public class Marketplace
        {
            public const string ApiTokenHeaderKey = "X-Package-Token";
            public const string ApiTokenHeaderValue = "<MARKETPLACE_API_TOKEN>";
        }
        #endregion

        #region Console设置项文件名
        public const string ConsoleSettingFileName = "robotConsole.json";
        public const string LicenseSettingFileName = "robotLicense.json";
        #endregion

        #region TaskScheduler
        public class TaskScheduler
        {
            public const int NoticeDelaySeconds = 30;
        }
        #endregion

        #region ServiceParameterSetter
        /// <summary>
        /// The first four are long parameter names. WebApiPort is a char because it is a one-letter
        /// switch, as in the example "-p 6002".
        /// </summary>
        public class ServiceRunParameterName
        {
            /// <summary>
            /// Agent注入模式 （不启动后台UI相关功能）
            /// </summary>
            public const string NonInstallationMode = "non-install";
            /// <summary>
            /// Agent注入所需
            /// </summary>
            public const string MonitorProcessId = "monitor-process-id";
            /// <summary>
            /// 当Monitor退出时，Service是否退出（Monitor， Service可能是非绑定）
            /// </summary>
            public const string ExitOnMonitorQuit = "exit-on-monitor-quit";

            /// <summary>
            /// 是否安装Chrom扩展
            /// </summary>
            public const string InstallExtensions = "install-extensions";

            /// <summary>
            /// 启动时指定需要开启的http 端口
            /// <example>启动参数: -p 6002</example>
            /// </summary>
            public const char WebApiPort = 'p';
        }
        #endregion

        /// <summary>
        /// Uses static readonly rather than const because System.Version is a class, and a const
        /// cannot hold an instance of a class.
        /// </summary>
        public static readonly Version SoftwareLicenseAgreementLicense = new Version(1, 0, 0);

        /// <summary>
        /// Fixed file names for the output of a job and for arguments too large to pass any other
        /// way.
        /// </summary>
        public class Job
        {
            /// <summary>
            /// Job结果输出文件默认名称
            /// </summary>
            public const string OutputResultFileName = "result.job";
            public const string LargeArgumentsFileName = "arguments.job";
        }

        #region Console Management

        public const bool DefaultManagedByConsole = true;
        #endregion

        #region Console Assistant

        /// <summary>
        /// Backing store for CurrentModule. Null means no module has been assigned yet.
        /// </summary>
        private static RobotModule? _currentPart = null;
        /// <summary>
        /// A write-once value: the first assignment sticks, and the getter fails until that
        /// assignment has happened.
        /// </summary>
        public static RobotModule CurrentModule
        {
            get
            {
                // The discard turns a null into an InvalidOperationException, so reading
                // CurrentModule before any set throws instead of returning a default.
                _ = _currentPart ?? throw new InvalidOperationException("CurrentPart not init");
                return (RobotModule)_currentPart;
            }
            set
            {
                // Only the first assignment is stored. Later sets are ignored without any error,
                // even when they pass a different module.
                if (_currentPart == null)
                {
                    _currentPart = value;
                }
            }
        }
        #endregion
    }
}
