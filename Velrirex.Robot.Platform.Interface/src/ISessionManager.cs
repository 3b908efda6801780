/*
 * Declares lookups for the active session's available user and the current session id.
 */
namespace Velrirex.Robot.Platform.Interface;

public interface ISessionManager
{
    string GetAvailableUserFromActiveSession();

    int GetCurrentSessionId();
}
