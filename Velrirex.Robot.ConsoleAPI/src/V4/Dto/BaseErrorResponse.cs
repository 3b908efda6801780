/*
 * Holds the fields of an error reply body; ErrorDescription is read from the JSON name
 * error_description through a Newtonsoft.Json attribute.
 */
namespace Velrirex.Robot.ConsoleAPI.V4.Dto;

internal class BaseErrorResponse
{
    public string Error { get; set; }

    [Newtonsoft.Json.JsonProperty("error_description")]
    public string ErrorDescription { get; set; }

    public string Code { get; set; }

    public string Message { get; set; }
}
