/*
 * Abstract contract for calls to a console API: login and ThirdLogin, token refresh, user info,
 * generic data reads, queries and operations, and market queries. The constructor stores the API
 * and SSO base addresses for subclasses to build their calls on.
 */
using Velrirex.Robot.Service.Abstractions.ConsoleProxy.Dto;
using Velrirex.Robot.Service.Abstractions.Dto;
using Velrirex.Robot.Service.Abstractions.Entity;
using Velrirex.Robot.Service.Abstractions.Model;
using Velrirex.Robot.Service.Abstractions.Worker.Console.Dto;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Velrirex.Robot.Service.Abstractions.ConsoleProxy
{
    public abstract class ConsoleApiBase
    {
        /// <summary>
        /// These are assigned only by the constructor, because the setters are private; subclasses
        /// can read them but not change them.
        /// </summary>
        protected string ApiUrl { get; private set; }
        protected string SSOUrl { get; private set; }

        public ConsoleApiBase(string apiUrl, string ssoUrl)
        {
            this.ApiUrl = apiUrl;
            this.SSOUrl = ssoUrl;
        }

        public abstract Task<LoginResponse> Login(LoginRequest req, CancellationToken token = default(CancellationToken));

        /// <summary>
        /// Unlike the other members, this one is synchronous, taking a LoginResponse and returning
        /// one.
        /// </summary>
        public abstract LoginResponse ThirdLogin(LoginResponse res);

        public abstract Task<GetUserInfoResponse> GetUserInfo(ConsoleUser user, string accessToken, CancellationToken token = default(CancellationToken));
        /// <summary>
        /// These three return raw strings selected by dataType or operationType, so callers do
        /// their own parsing.
        /// </summary>
        public abstract Task<string> GetConsoleData(string dataType, string id, string accessToken, CancellationToken token = default(CancellationToken));
        public abstract Task<string> QueryConsoleData(string dataType, QueryConsoleDataRequest req, string accessToken, CancellationToken token = default(CancellationToken));
        public abstract Task<string> SendConsoleOperation(string operationType, SendConsoleOperationRequest operationData, string accessToken, CancellationToken token = default(CancellationToken));

        public abstract Task<RefreshTokenResponse> RefreshToken(string refreshToken, CancellationToken token = default(CancellationToken));
        /// <summary>
        /// This overload also passes a client id along with the refresh token.
        /// </summary>
        public abstract Task<RefreshTokenResponse> RefreshToken(string clientId, string refreshToken, CancellationToken token = default(CancellationToken));
        /// <summary>
        /// Here token is the access token string and cancellationToken is the cancellation, while
        /// the other methods use token for cancellation.
        /// </summary>
        public abstract Task<List<ConsoleMarketModel>> QueryConsoleMarkets(string token, string impersonaltoken, Dictionary<string, string> properties, CancellationToken cancellationToken = default);
    }
}
