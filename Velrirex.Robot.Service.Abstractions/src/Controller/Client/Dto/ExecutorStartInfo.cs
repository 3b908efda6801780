/*
 * Settings handed to an executor process. They cover the user's identity, the project, culture and
 * arguments, and options for subtitles, recording, screenshots, admin mode, RDP sessions, target
 * session and logging.
 */
using Velrirex.Robot.Service.Abstractions.Model;
using System;
using System.Collections.Generic;

namespace Velrirex.Robot.Service.Abstractions.Controller.Client.Dto
{
    /// <summary>
    /// 传递给执行器的信息的数据模型
    /// </summary>
    public class ExecutorStartInfo
    {
        /// <summary>
        /// 连接ID，可用于重连后关联事件输出
        /// </summary>
        public string ConnectionId { get; set; }
        /// <summary>
        /// 用户名
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 用户SID
        /// </summary>
        public string Sid { get; set; }

        /// <summary>
        /// 工程文件目录
        /// </summary>
        public string ProjectPath { get; set; }

        public string ProjectName { get; set; }

        public string CultureLang { get; set; }

        /// <summary>
        /// Values are objects here, unlike the string dictionary that ToArgDictionary builds.
        /// </summary>
        public Dictionary<string, object> Arguments { get; set; }

        /// <summary>
        /// 指定大参数文件的完整路径
        /// </summary>
        public string LargeArgumentsFile { get; set; }


        public bool EnableSubtitleCollect { get; set; }

        /// <summary>
        /// An empty string by default rather than null, as is SubtitlePath.
        /// </summary>
        public string FfmpegPath { get; set; } = "";

        public string SubtitlePath { get; set; } = "";//字幕数据存放目录

        /// <summary>
        /// A plain bool here, while the web request carries a nullable RunAsAdmin.
        /// </summary>
        public bool RunAsAdmin { get; set; } = false;


        public bool IsNeedScreenshot { get; set; }

        public ConsoleExecutionInfo ConsoleTriggeredBy { get; set; }
        public bool RunInLocalRdpSession { get; set; } = false;

        public uint LocalRdpSessionId { get; set; } = 0;
        [Obsolete]
        public string OutputMediaPath { get; set; }

        public bool UseOldRecorder { get; set; } = false;

        /// <summary>
        /// Info unless the caller picks another level.
        /// </summary>
        public LogLevel DefaultLogLevel { get; set; } = LogLevel.Info;

        /// <summary>
        /// Nullable, so null means no session id is given.
        /// </summary>
        public uint? TargetSessionId { get; set; }
        public bool EnableErrorLogScreenshot { get; set; } = false;
        public List<ConsoleMarketModel> ConsoleMarkets { get; set; }
    }
}
