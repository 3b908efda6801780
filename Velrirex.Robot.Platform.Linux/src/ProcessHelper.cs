/*
 * Starts processes and reads process facts from /proc and libc. CreateProcessAsUser launches a
 * program only when the requested user is the current user as resolved by UserManager.
 * GetUidByProcessId parses /proc/<pid>/status, and UserManager relies on it to find the current
 * uid. GetParentProcessId goes through SysCall to libc getppid.
 */
using Velrirex.Robot.Platform.Linux.Models;

namespace Velrirex.Robot.Platform.Linux;

public class ProcessHelper
{
    /// <summary>
    /// Only a run as the user this process runs as is started here, directly; any other user is
    /// not supported on Linux.
    /// </summary>
    public static int CreateProcessAsUser(string targetUserName, string exePath, string args, bool runAsAdmin, uint? targetSessionId, bool isPipExecute, uint localSessionId, uint currentPipSessionId)
    {
        // The name comparison ignores case, which matters because UserManager returns the current
        // name lowercased.
        if (!string.Equals(targetUserName, UserManager.InternalGetCurrent().UserName, StringComparison.OrdinalIgnoreCase))
        {
            throw new NotImplementedException();
        }
        // The session, elevation and pip arguments are not used on this path; the program simply
        // starts under the current identity.
        return System.Diagnostics.Process.Start(exePath, args).Id;
    }

    public static bool TryCreateProcessUnElevated(string exePath, string args, out int proId)
        => throw new NotImplementedException();

    internal static string GetUidByProcessId(int processId)
    {
        var statusFile = $"/proc/{processId}/status";
        if (!File.Exists(statusFile))
            return null;

        string uidLine = null;
        var lines = File.ReadAllLines(statusFile);
        for (int i = 0; i < lines.Length; i++)
        {
            string line = lines[i];
            // Matches the "Uid:" line of the status file. A missing file or a missing line yields
            // null.
            if (line.StartsWith("uid:", StringComparison.OrdinalIgnoreCase))
            {
                uidLine = line;
                break;
            }
        }

        if (uidLine == null)
            return null;

        // The Uid line is tab separated, for example "Uid:\t1000\t1000\t1000\t1000". Skipping the
        // label means the first numeric field is returned, so this gives "1000", the real uid.
        foreach (var part in uidLine.Split('\t', StringSplitOptions.RemoveEmptyEntries).Skip(1))
        {
            if (int.TryParse(part, out var _))
                return part.Trim();
        }

        return null;
    }

    public static int GetParentProcessId()
    {
        return SysCall.getppid();
    }
}
