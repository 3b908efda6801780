/*
 * Finds the Windows session to target and starts processes through a local RDP session client.
 * StartProcess connects the client with a one-minute timeout and then asks it to start the file
 * with a thirty-second timeout. GetSessionId uses the child session id, and when that is
 * UInt32.MaxValue it falls back to GetSessions, which enumerates sessions through the Wtsapi32
 * imports. GetSessions reads each native session record, queries its user and domain names, and
 * frees the native buffers before closing the server handle.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
namespace Velrirex.Robot.Workflow.Executor;
public class LocalRdpSessionHelper
{
    [global::System.Runtime.InteropServices.DllImport("Wtsapi32.dll", SetLastError = true)]
    internal static extern bool WTSGetChildSessionId(out uint sessionId);

    [DllImport("wtsapi32.dll")]
    internal static extern int WTSEnumerateSessions(IntPtr hServer, [MarshalAs(UnmanagedType.U4)] int reserved, [MarshalAs(UnmanagedType.U4)] int version, ref IntPtr ppSessionInfo, [MarshalAs(UnmanagedType.U4)] ref int pCount);

    [DllImport("Wtsapi32.dll")]
    internal static extern bool WTSQuerySessionInformation(IntPtr hServer, int sessionId, WTS_INFO_CLASS wtsInfoClass, out IntPtr ppBuffer, out uint pBytesReturned);

    [DllImport("wtsapi32.dll")]
    internal static extern void WTSFreeMemory(IntPtr pMemory);

    [DllImport("wtsapi32.dll")]
    internal static extern void WTSCloseServer(IntPtr hServer);

    [DllImport("wtsapi32.dll")]
    internal static extern IntPtr WTSOpenServer([MarshalAs(UnmanagedType.LPStr)] string pServerName);
    public static int StartProcess(string fileName, bool isRunAsAdmin, string arguments)
    {
        using Velrirex.LocalRdpSessionClient.ILocalRdpSessionClient rdpClient = new Velrirex.LocalRdpSessionClient.LocalRdpSessionClient();
        rdpClient.Connect(TimeSpan.FromMinutes(1));
        return rdpClient.StartProcess(new Velrirex.LocalRdpSession.Models.StartProcessRequest()
        {
            FilePath = fileName,
            Arguments = arguments,
            RunAsAdmin = isRunAsAdmin
        }, TimeSpan.FromSeconds(30));
    }

    public static UInt32 GetSessionId()
    {
        // The bool result is ignored, so only the value written to sessionId decides the branch.
        WTSGetChildSessionId(out uint sessionId);
        if(sessionId == UInt32.MaxValue)
        {
            //非远程时专用
            var sessions = GetSessions();
            // An empty list, including a failed enumeration, returns UInt32.MaxValue unchanged.
            if(!sessions.Any())
            {
                return sessionId;
            }
            // Counts sessions per non-empty user name. For sessions alice(1), alice(3) and bob(2),
            // the pairs are (alice, 2) and (bob, 1).
            var users = sessions.Where(c => !string.IsNullOrEmpty(c.UserName)).GroupBy(c => c.UserName)
                .Select(group => Tuple.Create(group.Key, group.Count()));
            // Only a user with exactly two sessions qualifies. With several such users, the first
            // group in enumeration order wins.
            string localRdpSessionUserName = users.Where(c => c.Item2 == 2).Select(c => c.Item1).FirstOrDefault();
            if (string.IsNullOrEmpty(localRdpSessionUserName))
            {
                // Zero is returned when no user has exactly two sessions.
                return 0;
            }
            // Sessions are enumerated again, and the highest id for the chosen user is returned.
            // For alice in sessions 1 and 3, the result is 3.
            return (uint)GetSessions().Where(c => c.UserName == localRdpSessionUserName).Select(c => c.SessionId).Max();
        }
        return sessionId;
    }

    private static WindowsSession[] GetSessions(string serverName = "")
    {
        serverName = string.IsNullOrEmpty(serverName) ? Environment.MachineName : serverName;
        IntPtr server = IntPtr.Zero;
        server = WTSOpenServer(serverName);
        try
        {
            IntPtr ppSessionInfo = IntPtr.Zero;
            int pCount = 0;

            // Reserved is 0 and version is 1. A result of zero or less is treated as failure.
            int retval = WTSEnumerateSessions(server, 0, 1, ref ppSessionInfo, ref pCount);

            if (retval <= 0)
            {
                return Array.Empty<WindowsSession>();
            }

            // Byte stride between records in the native array. The pointer advances by this amount
            // for each record.
            int dataSize = Marshal.SizeOf(typeof(WTS_SESSION_INFO));

            IntPtr current = ppSessionInfo;
            var source = new WindowsSession[pCount];
            for (int i = 0; i < pCount; i++)
            {
                var user = (WTS_SESSION_INFO)Marshal.PtrToStructure(current, typeof(WTS_SESSION_INFO));
                current += dataSize;

                IntPtr buffer;
                IntPtr domainBuffer;
                uint bytes;
                // These return values are not checked before the buffers are read.
                WTSQuerySessionInformation(server, user.SessionID, WTS_INFO_CLASS.WTSUserName, out buffer, out bytes);
                WTSQuerySessionInformation(server, user.SessionID, WTS_INFO_CLASS.WTSDomainName, out domainBuffer, out bytes);
                string userName = Marshal.PtrToStringAnsi(buffer);
                string domainName = Marshal.PtrToStringAnsi(domainBuffer);
                source[i] = new WindowsSession(userName, domainName, user.State, user.SessionID);
                WTSFreeMemory(buffer);
                WTSFreeMemory(domainBuffer);
            }
            // Safe to free here because each name was already copied into a managed string.
            WTSFreeMemory(ppSessionInfo);
            return source;
        }
        finally
        {
            // The handle is closed in finally, so the early empty return also releases it.
            if (server != IntPtr.Zero)
            {
                WTSCloseServer(server);
            }
        }

    }
}
/// <summary>
/// Sequential layout keeps the fields in the native record order that PtrToStructure reads.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct WTS_SESSION_INFO
{
    public readonly Int32 SessionID;

    [MarshalAs(UnmanagedType.LPStr)]
    public readonly String pWinStationName;

    public readonly WTS_CONNECTSTATE_CLASS State;
}
