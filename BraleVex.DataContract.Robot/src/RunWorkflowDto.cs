using System.Collections.Generic;

namespace BraleVex.DataContract.Robot
{
    /// <summary>
    /// Everything the executor needs to run one workflow. Defaults: empty ffmpeg path, RunAsAdmin
    /// true, log level Info.
    /// </summary>
    public class RunWorkflowDto
    {
        /// <summary>
        /// 执行的工作流ID
        /// </summary>
        public string JobId { get; set; }

        /// <summary>
        /// 执行工作流的用户名
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 工作流文件路径
        /// </summary>
        public string ProjectPath { get; set; }

        /// <summary>
        /// 工作流项目名称
        /// </summary>
        public string ProjectName { get; set; }

        /// <summary>
        /// 语言环境
        /// </summary>
        public string CultureLang { get; set; }

        /// <summary>
        /// 执行参数
        /// </summary>
        public Dictionary<string, object> Arguments { get; set; }

        /// <summary>
        /// 录制参数
        /// </summary>
        public string FfmpegPath { get; set; } = "";

        /// <summary>
        /// 录制视频保存的目录
        /// </summary>
        [System.Obsolete]
        public string OutputMediaPath { get; set; } = "";

        /// <summary>
        /// true:仅用AdministratorPrivilege执行过程相关操作
        /// false:一切操作都用运行该流程的Windows账户执行（无需提权）
        /// </summary>
        public bool RunAsAdmin { get; set; } = true;

        /// <summary>
        /// 内核默认Log日志级别
        /// </summary>
        public LogLevel DefaultLogLevel { get; set; } = LogLevel.Info;

        /// <summary>
        /// 录制设置（录制Job-是否采用字幕）
        /// </summary>
        public bool EnableVideoSubtitleCollect { get; set; }

        /// <summary>
        /// 录制设置（录制Job-字幕文件路径）
        /// </summary>
        public string SubtitleFilePath { get; set; }

        /// <summary>
        /// 录屏参数
        /// </summary>
        /// <remarks>true: 录制, false: 不录制</remarks>
        [System.Obsolete]
        public bool EnableRecording { get; set; }

        // 对应内核 RunJobStartInfomation.IsNeedScreenshot 属性
        /// <summary>
        /// 是否开启异常截屏
        /// </summary>
        public bool IsNeedScreenshot { get; set; }

        /// <summary>
        /// 报告结果文件
        /// </summary>
        public string ResultFileName { get; set; }


        /// <summary>
        /// 执行账户信息
        /// </summary>
        public RunningAccountInfo RunningAccountInfo { get; set; }

        /// <summary>
        /// 是否启动RdpTime会话用于控制器
        /// </summary>
        public bool RunInLocalRdpSession { get; set; }

        /// <summary>
        /// 启动的RdpSessionId
        /// </summary>
        public uint LocalRdpSessionId { get; set; }

        /// <summary>
        /// 额外参数的文件路径
        /// </summary>
        public string LargeArgumentsFilePath { get; set; }

        /// <summary>
        /// 执行当前作业时Robot版本号
        /// </summary>
        public string RobotVersion { get; set; }

        /// <summary>
        /// 启用错误时自动截图
        /// </summary>
        public bool EnableErrorLogScreenshot { get; set; }

        /// <summary>
        /// 市场URL列表
        /// </summary>
        public List<ConsoleMarketURL> ConsoleMarketURLList { get; set; }
    }
}
