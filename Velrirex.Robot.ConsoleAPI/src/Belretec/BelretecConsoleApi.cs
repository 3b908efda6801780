/*
 * Implements the console API without contacting any server: every override returns an already
 * completed task holding fixed or empty data. Login and both RefreshToken overloads hand out the
 * same fixed token strings with an expiry of int.MaxValue. The data calls ignore their arguments
 * and reply with an empty JSON object, an empty string or an empty list, depending on the method.
 */
using Velrirex.Robot.Service.Abstractions.ConsoleProxy;
using Velrirex.Robot.Service.Abstractions.ConsoleProxy.Dto;
using Velrirex.Robot.Service.Abstractions.Entity;
using Velrirex.Robot.Service.Abstractions.Model;
using Velrirex.Robot.Service.Abstractions.Worker.Console.Dto;

using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Velrirex.Robot.ConsoleAPI.Belretec
{
    internal class BelretecConsoleApi : ConsoleApiBase
    {
        /// <summary>
        /// Both URLs only go to the base class; Login returns them again as ApiUrl and
        /// AuthenticationUrl.
        /// </summary>
        public BelretecConsoleApi(string apiurl, string ssourl) : base(apiurl, ssourl)
        {
        }

        /// <summary>
        /// AcquireTime is a fixed past date and TokenExpireIn is the largest value an int can hold;
        /// the request's Account and Properties are copied into the response unchanged.
        /// </summary>
        public override Task<LoginResponse> Login(LoginRequest req, CancellationToken token = default)
        {
            // No sign-on call: the same fixed token as RefreshToken, for the account given.
            return Task.FromResult(new LoginResponse()
            {
                ApiUrl = this.ApiUrl,
                AuthenticationUrl = this.SSOUrl,
                Account = req.Account,
                AcquireTime = new DateTime(1980, 1, 1),
                Token = "belretec_placeholder",
                RefreshToken = "belretec_placeholder",
                TokenExpireIn = int.MaxValue,
                Properties = req.Properties
            });
        }

        public override Task<string> GetConsoleData(string dataType, string id, string accessToken, CancellationToken token = default)
        {
            // Returns an empty JSON object rather than an empty string, so a caller that parses
            // the reply as JSON gets an object with no fields.
            return Task.FromResult("{}");
        }

        public override Task<GetUserInfoResponse> GetUserInfo(ConsoleUser user, string accessToken, CancellationToken token = default)
        {
            // No lookup is made and the user and token are ignored: name and email are both the
            // literal "User", while id, phone and avatar stay null.
            return Task.FromResult(new GetUserInfoResponse() {
                AvatarUrl = null,
                Email = "User",
                PhoneNumber = null,
                UserId = null,
                UserName = "User"
            });
        }

        public override Task<string> QueryConsoleData(string dataType, QueryConsoleDataRequest req, string accessToken, CancellationToken token = default)
        {
            // Unlike GetConsoleData, this returns an empty string, which a JSON parser will not
            // read as an object.
            return Task.FromResult(string.Empty);
        }

        public override Task<List<ConsoleMarketModel>> QueryConsoleMarkets(string token, string impersonaltoken, Dictionary<string, string> properties, CancellationToken cancellationToken = default)
        {
            // The list is empty but not null, so callers can enumerate it without a null check.
            return Task.FromResult(new List<ConsoleMarketModel>());
        }

        public override Task<RefreshTokenResponse> RefreshToken(string refreshToken, CancellationToken token = default)
        {
            // Ignores the given refresh token and returns the same fixed token values as Login,
            // with no account or URLs.
            return Task.FromResult(new RefreshTokenResponse()
            {
                AcquireTime = new DateTime(1980,1,1),
                Token = "belretec_placeholder",
                RefreshToken = "belretec_placeholder",
                TokenExpireIn = int.MaxValue,
            });
        }

        public override Task<RefreshTokenResponse> RefreshToken(string clientId, string refreshToken, CancellationToken token = default)
        {
            // Gives the same result as the one-argument overload; the client id is not used.
            return Task.FromResult(new RefreshTokenResponse()
            {
                AcquireTime = new DateTime(1980, 1, 1),
                Token = "belretec_placeholder",
                RefreshToken = "belretec_placeholder",
                TokenExpireIn = int.MaxValue,
            });
        }

        public override Task<string> SendConsoleOperation(string operationType, SendConsoleOperationRequest operationData, string accessToken, CancellationToken token = default)
        {
            // The operation is sent nowhere; the reply is an empty JSON object.
            return Task.FromResult("{}");
        }

        public override LoginResponse ThirdLogin(LoginResponse res)
        {
            // Returns null rather than a login response, whatever is passed in.
            return null;
        }
    }
}
