/*
 * Carries a token login reply whose snake_case JSON names, such as access_token and expires_in,
 * are bound to these properties through System.Text.Json attributes.
 */
using System.Text.Json.Serialization;

namespace Velrirex.Robot.ConsoleAPI.V4.Dto;

internal class LoginResponse
{
    [JsonPropertyName("access_token")]

    public string AccessToken { get; set; }

    [JsonPropertyName("expires_in")]
    public int ExpiresIn { get; set; }

    [JsonPropertyName("token_type")]
    public string TokenType { get; set; }

    [JsonPropertyName("refresh_token")]
    public string RefreshToken { get; set; }
}
