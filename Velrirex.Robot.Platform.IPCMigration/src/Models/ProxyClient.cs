/*
 * Carries everything a client process needs to reach a proxy server and run one job: the
 * connection addresses inherited from ProxyServer, plus job, project, logging, recording and
 * account settings. It is a serializable property bag whose only logic is the constructor defaults
 * and ToString.
 */
using System.Collections.Generic;
using BraleVex.DataContract;
using BraleVex.DataContract.Robot;

namespace Velrirex.Robot.Platform.IPCMigration.Models
{
    [global::System.Serializable]
    public sealed class ProxyClient : ProxyServer
    {
        public ProxyClient()
            : base()
        {
            // Defaults are five allowed failures and a three-second heartbeat; every other
            // property starts as null, false or zero.
            MaxErrorCount = 5;
            HeartbeatSec = 3;
        }

        /// <summary>
        /// 最大失败异常次数. 到达此次数时Client会直接结束自身进程
        /// </summary>
        public int MaxErrorCount { get; set; }

        /// <summary>
        /// 心跳间隔(s), 用于检测Client进程是否已关闭
        /// </summary>
        public int HeartbeatSec { get; set; }

        public string ConnectId { get; set; }

        /// <summary>
        /// UiPath包路径
        /// </summary>
        public string ProjectPath { get; set; }
        public string ProjectDisplayName { get; set; }
        public string CultureLang { get; set; }

        public bool RequiredRunAsAdmin { get; set; }

        /// <summary>
        /// 是否Debug
        /// Debug模式时不会删除WorkingDirectory
        /// </summary>
        public bool IsDebug { get; set; }

        /// <summary>
        /// 是否允许暂停
        /// 在传入变量中, 如果变量名称CanPause == false 时, 直接强制终止进程
        /// </summary>
        public bool CanPause { get; set; }

        /// <summary>
        /// 入口Uipathxaml文件
        /// </summary>
        public string EntryXamlFileName { get; set; }

        /// <summary>
        /// 变量入参
        /// </summary>
        public Dictionary<string, object> Arguments { get; set; }

        public string LargeArgumentsFile { get; set; }

        [System.Obsolete]
        public bool EnableRecording { get; set; }

        public bool EnableVideoSubtitleCollect { get; set; }
        public string SubtitleFilePath { get; set; }

        [System.Obsolete]
        public string OutputMediaPath { get; set; }
        public string FFmpegPath { get; set; }

        public LogLevel LogLevel { get; set; }

        /// <summary>
        /// 是否截屏
        /// 注: 目前作用于ReportJobStatusDto中的截屏
        /// </summary>
        public bool IsNeedScreenshot { get; set; }

        /// <summary>
        /// 执行结果文件名
        /// </summary>
        public string ResultFileName { get; set; }

        /// <summary>
        /// 配置文件路径
        /// </summary>
        public string ExecutionConfigFilePath { get; set; }

        public RunningAccountInfo RunningAccountInfo { get; set; }

        public bool RunInLocalRdpSession { get; set; }

        /// <summary>
        /// 机器人版本号, 记录到报表文件ReportResultDto中
        /// </summary>
        public string RobotVersion { get; set; }

        public bool EnableErrorLogScreenshot { get; set; }
        public List<ConsoleMarketURL> ConsoleMarketURLList { get; set; }

        public override string ToString()
        {
            // Produces a tag for logs; for example, ProjectDisplayName Demo and ConnectId 42 give
            // [Demo_42]. A null value leaves its part empty, as in [_42].
            return $"[{ProjectDisplayName}_{ConnectId}]";
        }
    }
}
