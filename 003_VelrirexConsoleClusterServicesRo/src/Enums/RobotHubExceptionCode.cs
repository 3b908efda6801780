namespace Velrirex.Console.ClusterServices.RobotService.Enums;

// 算法
// 300以下的错误 Robot Runtime Code
// 400以下的错误 HTTP错误
// 3位 服务错误码
public enum RobotHubExceptionCode
{
    /// <summary>
    /// Failed
    /// 未知异常
    /// </summary>
    UnknownException = 1000,

    /// <summary>
    /// 机器人id无效，如被删除
    /// </summary>
    InvalidRobotId,

    /// <summary>
    /// Numbered 1002 onward implicitly from UnknownException = 1000; inserting a member shifts
    /// every later code.
    /// </summary>
    DuplicateConnection,

    InvalidClient,

    InvalidRequest,

    InvalidGrant,

    UnauthorizedClient,

    UnsupportedGrantType,

    InvalidScope,

    InvalidTarget,

    GetTokenInvalid,

    UnsupportedTransportType,

    NetworkError,

    InvalidData,

    OperationFailed,

    LicenseMissing,

    LicenseOutOfQuota,

    ForceDisconnect,

    NotSupported,

    InvalidRunInstance,
    /// <summary>
    /// Inserting before InternalError changes its number.
    /// </summary>
    InvalidUser,

    /// <summary>
    /// 机器人协议包解析失败/未知机器人状态/Protocol is too broken robot will disconnect with hub
    /// </summary>
    InternalError
}
