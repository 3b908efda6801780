/*
 * Talks to a console backend over HTTP with two RestSharp clients, one for the token endpoint and
 * one for the API. Login and both RefreshToken overloads post form parameters to /connect/token
 * and build a response whose Token is "TokenType AccessToken". Expiry comes from the JWT exp claim
 * when it can be read, otherwise from the server's expires_in. The data, user-info, operation and
 * market calls send the given access token as the authorization header and move
 * companyId/departmentId properties into headers. Every call turns an unsuccessful response into a
 * thrown exception instead of returning data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Velrirex.Robot.ConsoleAPI.Exceptions;
using Velrirex.Robot.ConsoleAPI.V4.Dto;
using Velrirex.Robot.Service.Abstractions.ConsoleProxy;
using Velrirex.Robot.Service.Abstractions.ConsoleProxy.Dto;
using Velrirex.Robot.Service.Abstractions.Entity;
using Velrirex.Robot.Service.Abstractions.Model;
using RestSharp;
using SharedResources;
using LoginResponse = Velrirex.Robot.Service.Abstractions.ConsoleProxy.Dto.LoginResponse;

namespace Velrirex.Robot.ConsoleAPI.V4
{
    public class V4ConsoleApi : ConsoleApiBase
    {
        private static readonly VelrirexLogger _logger = VelrirexLogger.GetLogger<V4ConsoleApi>();
        /// <summary>
        /// Built once from the authentication base URL and reused; only Login and RefreshToken send
        /// requests through it.
        /// </summary>
        private RestClient _ssoClient;

        /// <summary>
        /// Built once from the API base URL; every data, operation and market call goes through it.
        /// </summary>
        private RestClient _apiClient;

        public V4ConsoleApi(string apiurl, string ssourl) : base(apiurl, ssourl)
        {
            _ssoClient = new RestClient(ssourl);
            _apiClient = new RestClient(apiurl);
        }

        /// <summary>
        /// Resource-owner password grant with a fixed client id and scope list; the returned
        /// response carries the account and password as given, so the caller can log in again
        /// later.
        /// </summary>
        public override async Task<LoginResponse> Login(LoginRequest req, CancellationToken token = default)
        {
            var ssorequest = new RestRequest(@"/connect/token", Method.Post);
            ssorequest.AddParameter("username", req.Account);
            ssorequest.AddParameter("password", req.Password);
            ssorequest.AddParameter("grant_type", "password");
            ssorequest.AddParameter("scope", "apigateway profile openid offline_access email");
            ssorequest.AddParameter("client_id", "velrirex_robot");
            var ssoResponse = await _ssoClient.ExecuteAsync<Dto.LoginResponse>(ssorequest);
            if (!ssoResponse.IsSuccessful)
            {
                // A failed token request never reaches the Data access below.
                throw ssoResponse.ToException();
            }

            var sso = ssoResponse.Data;

            // The claim-based value wins because it counts from this machine's clock; expires_in
            // is used only when the token payload can't be read.
            var expiredIn = GetRealExpiredIn(sso.AccessToken) ?? sso.ExpiresIn;

            return new LoginResponse
            {
                ApiUrl = this.ApiUrl,
                AuthenticationUrl = this.SSOUrl,
                Account = req.Account,
                Password = req.Password,
                RefreshToken = sso.RefreshToken,
                Token = $"{sso.TokenType} {sso.AccessToken}",
                AcquireTime = System.DateTime.Now,
                TokenExpireIn = expiredIn,
                Properties = req.Properties
            };
        }

        /// <summary>
        /// Makes no network call: it re-stamps an already obtained login with this instance's URLs
        /// and the current time, and recomputes the expiry from the raw token.
        /// </summary>
        public override LoginResponse ThirdLogin(LoginResponse res)
        {
            return new LoginResponse
            {
                ApiUrl = this.ApiUrl,
                AuthenticationUrl = this.SSOUrl,
                Account = res.Account,
                Password = res.Password,
                RefreshToken = res.RefreshToken,
                Token = $"{res.TokenType} {res.Token}",
                AcquireTime = System.DateTime.Now,
                TokenExpireIn = GetRealExpiredIn(res.Token) ?? res.TokenExpireIn,
                Properties = res.Properties
            };
        }
        // exp eg. 1675683036
        private int? GetRealExpiredIn(string token)
        {
            // Returns the seconds left until the token's exp claim, measured against local now, or
            // null when the token can't be parsed. Example: exp 1675683036 and a local clock 3600
            // seconds before that instant gives 3600; an already expired token gives a negative
            // number.
            try
            {
                // Takes the second dot-separated segment (the JWT payload) and maps the base64url
                // characters '_' and '-' back to '/' and '+'. A null token or one without a dot
                // yields null here.
                var b64 = token?.Split('.').Skip(1).FirstOrDefault()?.Replace('_', '/').Replace('-', '+');
                if (b64 == null)
                {
                    _logger.Warn("invalid token: {0}", token == null ? "null" : "(hidden)");
                    return null;
                }
                // Restores the padding that base64url drops: a 22-character payload (22 % 4 = 2)
                // becomes 24 with "==", and a remainder of 3 gets "=". A remainder of 1 is left as
                // is, so FromBase64String throws and the catch below returns null.
                switch (b64.Length % 4)
                {
                    case 2:
                        b64 += "==";
                        break;
                    case 3:
                        b64 += "=";
                        break;
                }
                // Only the exp field is read from the decoded JSON; all other claims are ignored.
                var obj = Newtonsoft.Json.JsonConvert.DeserializeAnonymousType(Encoding.UTF8.GetString(Convert.FromBase64String(b64)),new { exp = 0});
                var dt = new DateTimeOffset(new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
                dt = dt.AddSeconds(obj.exp);
                // The UTC instant is converted to local time before subtracting local now, so both
                // sides use the same clock; the int cast drops fractional seconds.
                return (int)(dt.LocalDateTime - System.DateTime.Now).TotalSeconds;
            }
            catch (Exception e)
            {
                _logger.Error(e, "get real expire time from token failed");
                return null;
            }
        }
        /// <summary>
        /// companyId is required and departmentId is optional; both are found by key regardless of
        /// case. When Properties is null or has no companyId, the method throws before any request
        /// is sent.
        /// </summary>
        public override async Task<GetUserInfoResponse> GetUserInfo(ConsoleUser user, string accessToken, CancellationToken token = default)
        {
            var req = new RestRequest(@"/v2/CompanyUsers/self", Method.Get);
            req.AddHeader("authorization", accessToken);
            if (user.Properties?.Any(p => string.Equals(p.Key, "companyId", StringComparison.OrdinalIgnoreCase)) == true)
            {
                var kv = user.Properties.FirstOrDefault(p => string.Equals(p.Key, "companyId", StringComparison.OrdinalIgnoreCase));
                req.AddHeader("companyId", kv.Value);
            }
            else
            {
                throw new ArgumentException("companyid missing");
            }

            if (user.Properties?.Any(p => string.Equals(p.Key, "departmentId", StringComparison.OrdinalIgnoreCase)) == true)
            {
                var kv = user.Properties.FirstOrDefault(p => string.Equals(p.Key, "departmentId", StringComparison.OrdinalIgnoreCase));
                req.AddHeader("departmentId", kv.Value);
            }
            var resp = await _apiClient.ExecuteAsync<CompanyUserSelfDto>(req, token);
            if (!resp.IsSuccessful)
            {
                throw resp.ToException();
            }

            return new GetUserInfoResponse()
            {
                UserName = resp.Data.Name,
                Email = resp.Data.Email,
                UserId = resp.Data.UserId,
                PhoneNumber = resp.Data.PhoneNumber,
                UserExtensionInfo = resp.Data.UserExtensionInfo
            };
        }

        /// <summary>
        /// Maps dataType, regardless of case, to one of four GET endpoints and returns the raw
        /// response body unparsed; any other value throws NotSupportedException.
        /// </summary>
        public override async Task<string> QueryConsoleData(string dataType, Service.Abstractions.Worker.Console.Dto.QueryConsoleDataRequest req, string accessToken, CancellationToken token = default)
        {
            RestRequest restReq;
            switch (dataType.ToLower())
            {
                case "company":
                    restReq = new RestRequest(@"/v2/companies/companylist", Method.Get);
                    break;
                case "department":
                    restReq = new RestRequest(@"/v2/departments/tree", Method.Get);
                    break;
                case "robot":
                    restReq = new RestRequest(@"/v2/robots", Method.Get);
                    break;
                case "license":
                    restReq = new RestRequest(@"/v2/rpalicenses", Method.Get);
                    break;
                default:
                    throw new NotSupportedException("dataType");
            }
            restReq.AddHeader("authorization", accessToken);

            // With a null request, no paging values or extra parameters are sent.
            if (req != null)
            {
                restReq.AddParameter("pageIndex", req.PageIndex);
                restReq.AddParameter("pageSize", req.PageSize);
                if (req.Properties?.Any(p => string.Equals(p.Key, "companyId", StringComparison.OrdinalIgnoreCase)) == true)
                {
                    var kv = req.Properties.FirstOrDefault(p => string.Equals(p.Key, "companyId", StringComparison.OrdinalIgnoreCase));
                    restReq.AddHeader("companyId", kv.Value);
                    // Removes the key from the caller's dictionary so the loop below doesn't also
                    // send it as a parameter. It has to happen here, before the foreach, because
                    // removing entries while enumerating the dictionary would throw.
                    req.Properties.Remove(kv.Key);
                }
                if (req.Properties?.Any(p => string.Equals(p.Key, "departmentId", StringComparison.OrdinalIgnoreCase)) == true)
                {
                    var kv = req.Properties.FirstOrDefault(p => string.Equals(p.Key, "departmentId", StringComparison.OrdinalIgnoreCase));
                    restReq.AddHeader("departmentId", kv.Value);
                    req.Properties.Remove(kv.Key);
                }
                // Whatever properties remain become request parameters, which RestSharp puts in
                // the query string for a GET.
                if (req.Properties != null)
                {
                    foreach (var kv in req.Properties)
                    {
                        restReq.AddParameter(kv.Key, kv.Value);
                    }
                }
            }
            var res = await _apiClient.ExecuteAsync(restReq, token);
            if (!res.IsSuccessful)
            {
                throw res.ToException();
            }
            return res.Content;
        }

        /// <summary>
        /// No data type is handled, so every call fails. Because the method is async, the
        /// NotSupportedException is surfaced through the returned task, not thrown synchronously.
        /// </summary>
        public override async Task<string> GetConsoleData(string dataType, string id, string accessToken, CancellationToken token = default)
        {
            switch (dataType.ToLower())
            {
                default:
                    throw new NotSupportedException("dataType");
            }
        }

        /// <summary>
        /// Sends OperationData as the JSON body, POSTing for createrobot and PUTting for
        /// acquirelicense. Other properties besides companyId and departmentId are not added to
        /// this request.
        /// </summary>
        public override async Task<string> SendConsoleOperation(string operationType, Service.Abstractions.Worker.Console.Dto.SendConsoleOperationRequest req, string accessToken, CancellationToken token = default)
        {
            RestRequest request;
            var body = new BodyParameter(req.OperationData, "application/json");
            switch (operationType.ToLower())
            {
                case "createrobot":
                    request = new RestRequest(@"/v2/robots", Method.Post);
                    request.AddParameter(body);
                    break;
                case "acquirelicense":
                    request = new RestRequest(@"/v2/rpalicensebindings/bindTo", Method.Put);
                    request.AddParameter(body);
                    break;
                default:
                    throw new NotSupportedException("dataType");
            }
            request.AddHeader("authorization", accessToken);
            // The ?. makes the result a nullable pair that is null only when Properties is null.
            // When no key matches, FirstOrDefault yields a default pair whose Key is null, which
            // is why Key is checked too.
            var comp = req.Properties?.FirstOrDefault(p => string.Equals(p.Key, "companyId", StringComparison.OrdinalIgnoreCase));
            if (comp != null && comp.Value.Key != null)
            {
                if (req.Properties.ContainsKey(comp.Value.Key))
                {
                    request.AddHeader("companyId", comp.Value.Value);
                    // Like QueryConsoleData, this removes the entry from the caller's own
                    // dictionary.
                    req.Properties.Remove(comp.Value.Key);
                }
            }
            var depart = req.Properties?.FirstOrDefault(p => string.Equals(p.Key, "departmentId", StringComparison.OrdinalIgnoreCase));
            if (depart != null && depart.Value.Key != null)
            {
                if (req.Properties.ContainsKey(depart.Value.Key))
                {
                    request.AddHeader("departmentId", depart.Value.Value);
                    req.Properties.Remove(depart.Value.Key);
                }
            }

            var res = await _apiClient.ExecuteAsync(request);
            if (!res.IsSuccessful)
            {
                throw res.ToException();
            }
            return res.Content;
        }

        /// <summary>
        /// Uses the same client id that Login sends.
        /// </summary>
        public override async Task<RefreshTokenResponse> RefreshToken(string refreshToken, CancellationToken token = default)
        {
            return await this.RefreshToken("velrirex_robot", refreshToken, token);
        }

        /// <summary>
        /// Exchanges a refresh token for a new access token. Unlike Login, the result carries only
        /// token fields, without account or URLs.
        /// </summary>
        public override async Task<RefreshTokenResponse> RefreshToken(string clientId, string refreshToken, CancellationToken token = default)
        {
            var ssorequest = new RestRequest(@"/connect/token", Method.Post);
            ssorequest.AddParameter("grant_type", "refresh_token");
            ssorequest.AddParameter("refresh_Token", refreshToken);
            ssorequest.AddParameter("client_id", clientId);
            var ssoResponse = await _ssoClient.ExecuteAsync<Dto.LoginResponse>(ssorequest);
            if (!ssoResponse.IsSuccessful)
            {
                // A 400 whose error is invalid_grant is reported as
                // ConsoleErrorCode.InvalidRefreshToken so callers can tell a rejected refresh
                // token from other failures. Every other failure, including a 400 with a different
                // or unreadable error, falls through to the generic exception.
                if (ssoResponse.StatusCode == System.Net.HttpStatusCode.BadRequest)
                {
                    var detail = ssoResponse.ToErrorResponse();
                    if (detail != null && string.Equals(detail.Error, "invalid_grant", StringComparison.OrdinalIgnoreCase))
                    {
                        throw new ConsoleException(ConsoleErrorCode.InvalidRefreshToken, "refresh token invalid");
                    }
                }
                throw ssoResponse.ToException();
            }

            var sso = ssoResponse.Data;

            // The same expiry rule as Login: the token's own exp claim first, then expires_in.
            var expiredIn = GetRealExpiredIn(sso.AccessToken) ?? sso.ExpiresIn;

            return new RefreshTokenResponse()
            {
                RefreshToken = sso.RefreshToken,
                Token = $"{sso.TokenType} {sso.AccessToken}",
                AcquireTime = System.DateTime.Now,
                TokenExpireIn = expiredIn
            };
        }

        /// <summary>
        /// The impersonation header is added only for a non-blank value, and only companyId is
        /// taken from properties. Unlike the other calls, it is left in the dictionary and no other
        /// property is sent.
        /// </summary>
        public override async Task<List<ConsoleMarketModel>> QueryConsoleMarkets(string token, string impersonaltoken,
            Dictionary<string, string> properties, CancellationToken cancellationToken = default)
        {
            var req = new RestRequest(@"/v2/marketplace", Method.Get);
            req.AddHeader("authorization", token);
            if (!String.IsNullOrWhiteSpace(impersonaltoken))
            {
                req.AddHeader("ImpersonationToken", impersonaltoken);
            }
            if (properties != null) 
            {
                var companyid = properties?.FirstOrDefault(p => string.Equals(p.Key, "companyId", StringComparison.OrdinalIgnoreCase));
                if (companyid != null && companyid.Value.Key != null)
                {
                    if (properties.ContainsKey(companyid.Value.Key))
                    {
                        req.AddHeader("companyId", companyid.Value.Value);
                    }
                }
            }
            var resp = await _apiClient.ExecuteAsync(req);
            if (!resp.IsSuccessful)
            {
                throw resp.ToException();
            }

            // Parses the body with Newtonsoft into MarketModel items. If the body deserializes to
            // null, the method returns null instead of an empty list, and each item's Extensions
            // is copied into a new dictionary.
            return Newtonsoft.Json.JsonConvert.DeserializeObject<List<MarketModel>>(resp.Content)?
                .Select(p => new ConsoleMarketModel()
                {
                    Extensions = p.Extensions?.ToDictionary(k => k.Key, v => v.Value),
                    Id = p.Id,
                    Name = p.Name,
                    Type = p.Type,
                    Url = p.Url
                })
                .ToList();
        }
    }
}
