/*
 * Token data returned by ConsoleApiBase.RefreshToken, also used as the base of LoginResponse:
 * access and refresh tokens, acquire time, lifetime and token type.
 */
using System;

namespace Velrirex.Robot.Service.Abstractions.ConsoleProxy.Dto
{
    public class RefreshTokenResponse
    {
        public string Token { get; set; }
        public string RefreshToken { get; set; }
        public DateTime AcquireTime { get; set; }
        public int TokenExpireIn { get; set; }
        public string TokenType { get; set; }
    }
}
