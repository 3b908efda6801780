/*
 * Looks up processes by name or id and blocks until a given process ends, returning its exit code.
 * Each lookup takes a fresh snapshot of the process list. WaitForExit logs errors rather than
 * throwing them, and returns -1 whenever no exit code was captured.
 */
using System.Diagnostics;
using SharedResources;

namespace Velrirex.Robot.Platform.IPCMigration.Helper
{
    internal class ProcessHelper
    {
        private static readonly VelrirexLogger Log = VelrirexLogger.GetLogger<ProcessHelper>();

        public static bool IsRunning(string path)
        {
            // Matches on file name only; for example, C:\bin\Robot.exe becomes Robot, so any
            // process with that name counts, wherever it was started from.
            Process[] processes = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(path));
            return processes != null && processes.Any();
        }

        public static bool IsRunning(int id)
        {
            return Process.GetProcesses().Any(x => x.Id == id);
        }

        public static Process GetProcessById(int id)
        {
            return Process.GetProcesses().FirstOrDefault(pr => pr.Id == id);
        }

        internal static int WaitForExit(int processId)
        {
            int? exitCode = null;
            try
            {
                var p = Process.GetProcessById(processId);
                if (p == null)
                {
                    Log.Warning("not found the executor process[{0}]", processId);
                    return -1;
                }

                // Exited fires only when EnableRaisingEvents is true. Its handler stores the exit
                // code in the captured local, which is checked after the wait.
                p.EnableRaisingEvents = true;
                p.Exited += (s, e) =>
                {
                    try
                    {
                        exitCode = p.ExitCode;
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, "get exit code error");
                    }
                };
                p.WaitForExit();
            }
            catch (Exception ex)
            {
                // GetProcessById throws when no process has that id; execution lands here and the
                // method ends up returning -1.
                Log.Error(ex, "wait for exit error");
            }

            if (exitCode != null)
            {
                return exitCode.Value;
            }

            try
            {
                // Reached when no exit code was captured. This step only logs whether the process
                // is still alive; the result stays -1.
                if (!Process.GetProcessById(processId).HasExited)
                {
                    Log.Fatal($@"Process[id:{processId}] is still running");
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "get exit code error");
            }

            return -1;
        }
    }
}
