/*
 * Result of a console call, holding text Data, raw bytes, a success flag and an error message.
 */
namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    public sealed class ConsoleAgentResultDto
    {
        public string Data { get; set; }
        public bool IsSuccessful { get; set; }
        public string ErrorMessage { get; set; }
        public byte[] RawBytes { get; set; }
    }
}
