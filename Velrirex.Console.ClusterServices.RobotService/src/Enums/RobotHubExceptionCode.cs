/*
 * Numbers the error codes exchanged with robot hub clients, starting at 1000, and gives extra
 * names to codes that clients report under other labels.
 */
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
    /// A member with no explicit value takes the previous number plus one, so this is 1002 and
    /// VersionDifferent ends at 1035. Inserting a member above VersionDifferent would shift every
    /// later number.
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
    InvalidUser,

    /// <summary>
    /// 机器人协议包解析失败/未知机器人状态/Protocol is too broken robot will disconnect with hub
    /// </summary>
    InternalError,

    ClientError,

    ClientNotConnected,

    ConnectionExpired,

    InternalServerError,

    InvalidAccessToken,

    InvalidArgument,

    InvalidConnectionString,

    InvalidToken,

    LicenseNotMatched,

    LowerThanMinimumRequiredApiVersion,

    MachineMismatch,

    ServerError,

    UserAccountSuspended,

    VersionDifferent,

    // Names under which the clients report a code listed above; they keep its number.
    Duplicate = DuplicateConnection,
    /// <summary>
    /// The aliases stay at the end because a member without a value placed after an alias would
    /// take that alias's number plus one and collide with another code. For example, an unvalued
    /// member after InvalidClientId would get 1002, the same as DuplicateConnection.
    /// </summary>
    InvalidClientId = InvalidRobotId,
    NoLicenseAvailable = LicenseOutOfQuota,
    ServerDoesNotSupportLongPolling = UnsupportedTransportType,
    TokenInvalidClient = InvalidClient,
    TokenInvalidRequest = InvalidRequest,
    TokenInvalidGrant = InvalidGrant,
    TokenUnauthorizedClient = UnauthorizedClient,
    TokenUnsupportedGrantType = UnsupportedGrantType,
    TokenInvalidScope = InvalidScope,
    TokenInvalidTarget = InvalidTarget,
    TokenServerException = GetTokenInvalid,
    TokenServerNetworkError = NetworkError,
    OAuthInvalidClient = InvalidClient,
    OAuthInvalidRequest = InvalidRequest,
    OAuthInvalidGrant = InvalidGrant,
    OAuthUnauthorizedClient = UnauthorizedClient,
    OAuthUnsupportedGrantType = UnsupportedGrantType,
    OAuthInvalidScope = InvalidScope,
    OAuthInvalidTarget = InvalidTarget,
    OAuthUnknownError = GetTokenInvalid,
    CallTokenServerFailed = NetworkError,
    LongPollingFailed = UnsupportedTransportType,
    /// <summary>
    /// Because several names share a number, Enum.ToString may return either name for 1000, and a
    /// switch cannot list both UnknownException and UnknowError as cases.
    /// </summary>
    UnknowError = UnknownException,
    RequestParameterIsNotCorrect = InvalidRequest
}
