/*
 * Result of an impersonation-token request: either an error code, or a token with its expiry
 * fields.
 */
using Velrirex.Console.ClusterServices.RobotService.Enums;
using System;

namespace RobotServices.Sdk.Interface.DTO.Request
{
    public class AcquireImpersonationTokenResponseDTO
    {
        /// <summary>
        /// Success depends only on ErrorCode being null; the token and expiry fields play no part
        /// in it.
        /// </summary>
        public bool IsSuccess => !ErrorCode.HasValue;

        public RobotHubExceptionCode? ErrorCode { get; set; }
        public string ImpersonationToken { get; set; }
        public int ExpiresIn { get; set; }
        public DateTimeOffset? ExpireTime { get; set; }
    }
}
