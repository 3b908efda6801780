/*
 * Scheduled job that removes one user's job database logs, each stored as a log.dat file in its
 * own folder under the user's db log directory. Execute gets that directory from JobUploader for
 * the SID and selects the qualifying log.dat files. It then deletes each file and its whole folder
 * on a fire-and-forget Task, so it returns before deletion finishes. A missing directory or a
 * failed scan yields null, and nothing is deleted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Velrirex.Robot.Common;
using Velrirex.Robot.Service.BL.LogProcess;
using Velrirex.Robot.Service.Worker.Model;
using Velrirex.Robot.Service.Abstractions.Worker;
using VelrirexLogger = SharedResources.VelrirexLogger;

namespace Velrirex.Robot.Service.Worker.ScheduleJob;

public sealed class JobDbLogCleaner : WorkerJobBase
{
    private readonly VelrirexLogger _logger;
    private readonly UserContext _userContext;
    private readonly string _sid;
    private readonly string _windowsUserName;

    public JobDbLogCleaner(UserContext userContext, string jobKeyId, IServiceCenter serviceCenter,string sid)
        : base(jobKeyId, serviceCenter)
    {
        _logger = VelrirexLogger.GetLogger<JobDbLogCleaner>();
        _userContext = userContext ?? throw new ArgumentNullException(nameof(_userContext));
        _windowsUserName = _userContext.WindowsUserName;
        _sid = sid;

    }

    public override void Execute()
    {
        List<DeleteFileInfo> logFiles;
        try
        {
            _logger.Debug("JobDbLogCleaner execute Start");
            string dbBaseDir = JobUploader.GetDbLogFolder(_sid);
            logFiles = GetPerUserDeleteDbLogs(dbBaseDir);
            _ = Task.Run(() =>
              {
                  ApplyDeleteDbLogs(logFiles);
              });
        }
        catch (Exception e)
        {
            _logger.Error(e, $"JobDbLogCleaner execute failed");
        }
    }

    private void ApplyDeleteDbLogs(IReadOnlyCollection<DeleteFileInfo> deleteFileInfos)
    {
        if ((deleteFileInfos == null) || (!deleteFileInfos.Any()))
        {
            return;
        }

        foreach (DeleteFileInfo file in deleteFileInfos)
        {
            try
            {
                // The DeleteFolder flag is not read here: every candidate's folder is removed
                // recursively after its file. If a nested log.dat sits in a folder that was
                // already removed, the DirectoryNotFoundException is ignored.
                File.Delete(file.Path);
                Directory.Delete(file.Folder, true);
                _logger.Verbose($"windowsUserName {_windowsUserName} delete folder:{file.Folder} succeed");
            }
            catch (DirectoryNotFoundException) { }
            catch (Exception e)
            {
                _logger.Error(e,$"windowsUserName {_windowsUserName} delete folder failed");
            }
        }
    }

    private List<DeleteFileInfo> GetPerUserDeleteDbLogs(string dbBaseDir)
    {
        DirectoryInfo logBaseDirInfo = new DirectoryInfo(dbBaseDir);
        if (!logBaseDirInfo.Exists)
        {
            return null;
        }

        try
        {
            List<DeleteFileInfo> logFiles = logBaseDirInfo.EnumerateFiles("log.dat", SearchOption.AllDirectories)
                .Where(f =>
               {
                   FileInfo dbFileInfo = f;
                   // A log.dat is removed if it was last written over 30 days ago. It is also
                   // removed if an "uploaded" marker sits beside it and there is either no
                   // "querylock" file or one older than a day. Example: a 3-day-old uploaded log
                   // with a querylock written 2 hours ago is kept, but with a 2-day-old querylock
                   // it is deleted.
                   return (DateTime.Now - dbFileInfo.LastWriteTime).TotalDays > 30 || (File.Exists(Path.Combine(dbFileInfo.DirectoryName, "uploaded")) && (!File.Exists(Path.Combine(dbFileInfo.DirectoryName, "querylock")) || (DateTime.Now - new FileInfo(Path.Combine(dbFileInfo.DirectoryName, "querylock")).LastWriteTime).TotalDays > 1));
               })
                .Select(f => new DeleteFileInfo()
                {
                    LastWriteTime = f.LastWriteTime,
                    Path = f.FullName,
                    Folder = f.Directory?.FullName,
                    DeleteFolder = true
                }).ToList();
            _logger.Debug($"windowsUserName {_windowsUserName} db log count {logFiles.Count}");
            return logFiles;
        }
        catch (Exception e)
        {
            _logger.Error(e,$"get folder under {dbBaseDir} failed");
            return null;
        }
    }
}
