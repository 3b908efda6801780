/*
 * Turns V4 console failures into the project's own exception types. One ToException overload looks
 * up a RobotHubExceptionCode in a fixed table of factories. The RestResponse overload parses the
 * body as a BaseErrorResponse, takes a message from it, then picks a ConsoleErrorCode mainly from
 * the HTTP status and logs cases it can't classify. IsSignalRConnectionError recognises one kind
 * of InvalidOperationException by its message text.
 */
using Velrirex.Console.ClusterServices.RobotService.Enums;
using Velrirex.Robot.ConsoleAPI.Exceptions;
using Velrirex.Robot.ConsoleAPI.V4.Dto;
using Newtonsoft.Json;
using RestSharp;
using SharedResources;
using System;
using System.Collections.Generic;
using System.Net;

namespace Velrirex.Robot.ConsoleAPI.V4
{
    static class ExceptionConverter
    {
        private static readonly VelrirexLogger _logger = VelrirexLogger.GetLogger<V4ConsoleApi>();
        /// <summary>
        /// Each entry builds a new exception on every call. ClientNotConnected is the only entry
        /// that passes the original exception on. LicenseNotMatched and VersionDifferent both
        /// become ConnectionInvalidException, and InvalidToken becomes InvalidConnectionString.
        /// </summary>
        private static readonly Dictionary<RobotHubExceptionCode, Func<Exception, ConsoleExceptionBase>> _exceptionMapping = new()
        {
            { RobotHubExceptionCode.Duplicate, ex => new DuplicateConnectionException() },
            { RobotHubExceptionCode.InvalidConnectionString, ex => new InvalidConnectionString() },
            { RobotHubExceptionCode.LicenseNotMatched, ex => new ConnectionInvalidException() },
            { RobotHubExceptionCode.VersionDifferent, ex => new ConnectionInvalidException() },
            { RobotHubExceptionCode.InvalidToken, ex => new InvalidConnectionString() },

            { RobotHubExceptionCode.ClientNotConnected, ex => new NetworkErrorException(ex) },
            { RobotHubExceptionCode.NoLicenseAvailable, ex => new RobotUnlicensedException() },
            { RobotHubExceptionCode.InternalServerError, ex => new ServerErrorException() },
        };
        public static ConsoleExceptionBase ToException(RobotHubExceptionCode code, Exception ex)
        {
            // Any code missing from the table falls back to InvalidConnectionString.
            if (_exceptionMapping.ContainsKey(code))
            {
                var func = _exceptionMapping[code];
                return func(ex);
            }

            return new InvalidConnectionString();
        }
        public static ConsoleException ToException(this RestResponse response)
        {
            BaseErrorResponse errRes = null;
            string msg;
            // When there is a body, the message comes from the parsed error. When the body is
            // empty or whitespace, errRes stays null and RestSharp's own ErrorMessage is used.
            if (!string.IsNullOrWhiteSpace(response.Content))
            {
                errRes = ToErrorResponse(response);
                msg = GetErrorMessage(errRes);
            }
            else
            {
                msg = response.ErrorMessage;
            }
            switch (response.StatusCode)
            {
                case HttpStatusCode.InternalServerError:
                    return new ConsoleException(ConsoleErrorCode.InternalServerError);
                case HttpStatusCode.BadRequest:
                    // errRes is null when the body was empty or not valid JSON, so the code
                    // becomes Unknown and gets logged.
                    var errorCode = GetErrorCode(errRes);
                    if (errorCode == ConsoleErrorCode.Unknown)
                    {
                        _logger.Error("400 error,code:{0}, message {1}", response.StatusCode, msg);
                    }
                    return new ConsoleException(errorCode, msg);
                case HttpStatusCode.Forbidden:
                    return new ConsoleException(ConsoleErrorCode.NoPermission);
                // RestSharp reports status 0 when no HTTP response arrived at all, so this case is
                // treated as a network error.
                case 0:
                    return new ConsoleException(ConsoleErrorCode.NetworkError);
                case HttpStatusCode.Unauthorized:
                    return new ConsoleException(ConsoleErrorCode.User_NotLogin, msg);
                case HttpStatusCode.NotFound:
                    return new ConsoleException(ConsoleErrorCode.Resource_NotFound);
                default:
                    _logger.Error("unknwn error,code:{0}, message {1}", response.StatusCode, msg);
                    return new ConsoleException(ConsoleErrorCode.Unknown, msg);
            }
        }

        public static BaseErrorResponse ToErrorResponse(this RestResponse response)
        {
            BaseErrorResponse errRes;
            if (!string.IsNullOrWhiteSpace(response.Content))
            {
                try
                {
                    // Malformed JSON is swallowed and gives null, so callers fall back on the HTTP
                    // status alone.
                    errRes = JsonConvert.DeserializeObject<BaseErrorResponse>(response.Content);
                }
                catch
                {
                    errRes = null;
                }
            }
            else
            {
                return null;
            }
            return errRes;
        }

        private static string GetErrorMessage(BaseErrorResponse res)
        {

            // Message wins and Error is used only when Message is null. An empty-string Message is
            // returned as it is.
            return res?.Message ?? res?.Error;
        }

        private static ConsoleErrorCode GetErrorCode(BaseErrorResponse res)
        {
            if (res == null)
            {
                return ConsoleErrorCode.Unknown;
            }
            // This check comes before the Message check, so a failed login that also carries a
            // message still maps to Login_PasswordOrUserNameError.
            if (res.ErrorDescription == "invalid_username_or_password")
            {
                return ConsoleErrorCode.Login_PasswordOrUserNameError;
            }
            if (!string.IsNullOrEmpty(res.Message))
            {
                return ConsoleErrorCode.BadRequest;
            }
            return ConsoleErrorCode.Unknown;
        }

        internal static bool IsSignalRConnectionError(this Exception ex)
        {
            // Only an InvalidOperationException whose message contains "InvokeCoreAsync" counts.
            // Any other exception type gives false, whatever its message says.
            if (ex is InvalidOperationException && ex.Message != null && ex.Message.Contains("InvokeCoreAsync"))
            {
                return true;
            }

            return false;
        }
    }
}
