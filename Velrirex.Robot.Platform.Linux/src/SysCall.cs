/*
 * libc entry points called through P/Invoke; getppid records the last OS error.
 */
using System.Runtime.InteropServices;

namespace Velrirex.Robot.Platform.Linux;

internal static class SysCall
{
    [DllImport("libc")]
    public static extern int prctl(int option, ulong arg2, nint arg3, nint arg4, nint arg5);

    [DllImport("libc", SetLastError = true)]
    public static extern int getppid();
}
