/*
 * Carries an ErrorCode that Program uses as the exit code; OutOfMemory gives the message
 * ErrorCode:100 and exit code 100.
 */
namespace Velrirex.Robot.Agent;

internal class AgentException : Exception
{
    public AgentException(ErrorCode errorCode):base("ErrorCode:"+((int)errorCode).ToString())
    {
        ErrorCode = errorCode;
    }
    
    public ErrorCode ErrorCode { get; set; }
}
public enum ErrorCode
{
    None = 0,
    OutOfMemory = 100,
}
