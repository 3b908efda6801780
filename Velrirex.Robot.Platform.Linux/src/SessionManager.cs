/*
 * Finds the session id of this process by running ps, and caches it in a static field for the
 * process lifetime. UserManager treats this id as the pid of the session leader to read its
 * owner's uid, so the first caller may pay for spawning ps.
 */
using System.Diagnostics;
using Velrirex.Robot.Platform.Interface;

namespace Velrirex.Robot.Platform.Linux;

public class SessionManager : ISessionManager
{
    private static readonly object _currentSessionLock = new ();
    /// <summary>
    /// A value of 0 means not computed yet; any positive value is returned without spawning ps
    /// again.
    /// </summary>
    private static int _currentSessionId = 0;

    public string GetAvailableUserFromActiveSession()
    {
        throw new NotImplementedException();
    }

    public int GetCurrentSessionId() => InternalGetCurrentSessionId();

    internal static int InternalGetCurrentSessionId()
    {
        // Double-checked locking: a fast unlocked read, then a second check under the lock so only
        // one thread runs ps.
        if (_currentSessionId > 0)
            return _currentSessionId;

        lock (_currentSessionLock)
        {
            if (_currentSessionId > 0)
                return _currentSessionId;

            var currentId = Process.GetCurrentProcess().Id;
            var proc = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = "ps",
                    Arguments = $"-p {currentId} -o pid,sid",
                    RedirectStandardOutput = true,
                }
            };

            var outputBuilder = new System.Text.StringBuilder();
            proc.OutputDataReceived += (s, e) =>
            {
                if (e?.Data != null)
                    outputBuilder.AppendLine(e.Data);
            };

            proc.Start();
            proc.BeginOutputReadLine();
            // Waiting for exit after BeginOutputReadLine lets the asynchronous line handler finish
            // collecting output before it is parsed.
            proc.WaitForExit();

            var outputData = outputBuilder.ToString().Split('\n', 13, StringSplitOptions.RemoveEmptyEntries);
            // Takes the last non-empty line as the data row. For output "    PID     SID\n   4321
            // 4000" the row splits into ["4321", "4000"], and the sid is "4000".
            var secondLine = outputData.LastOrDefault();
            var dataParts = secondLine.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (dataParts.Length < 2)
                throw new Exception("get sessionid by ps failed, msg: " + secondLine);

            // TryParse writes straight into the cache. On failure it leaves 0, so a later call
            // tries again instead of keeping a bad value.
            if (!int.TryParse(dataParts[1], out _currentSessionId))
                throw new Exception("parse sessionid failed, msg: " + dataParts[1]);

            return _currentSessionId;
        }
    }
}
