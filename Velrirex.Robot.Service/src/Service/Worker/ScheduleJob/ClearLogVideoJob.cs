/*
 * Scheduled job that deletes one user's old job logs, screenshots and videos from the job log
 * folder under that user's robot data path. Execute reads UserConfig, resolves the folder for the
 * SID, then runs the log pass and the video pass. Each pass gathers its candidates synchronously
 * and then deletes them on a fire-and-forget Task. Execute can therefore return before any file is
 * gone, and the two deletions can run at the same time. Each candidate carries a flag that chooses
 * between deleting the file alone and deleting its whole folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SharedResources;
using Velrirex.Robot.Common;
using Velrirex.Robot.Platform.Factory;
using Velrirex.Robot.Service.Worker.Model;
using Velrirex.Robot.Service.Abstractions.Worker;
using Newtonsoft.Json;
using VelrirexLogger = SharedResources.VelrirexLogger;

namespace Velrirex.Robot.Service.Worker.ScheduleJob;

public sealed class ClearLogVideoJob : WorkerJobBase
{
    private readonly VelrirexLogger _logger;
    private readonly UserContext _userContext;
    private readonly string _sid;
    private readonly string _windowsUserName;

    public ClearLogVideoJob(UserContext userContext, string jobKeyId, IServiceCenter serviceCenter,string sid)
        : base(jobKeyId, serviceCenter)
    {
        _logger = VelrirexLogger.GetLogger<ClearLogVideoJob>();
        // A null context throws right away, so _windowsUserName is always available for log
        // messages.
        _userContext = userContext ?? throw new ArgumentNullException(nameof(_userContext));
        _windowsUserName = _userContext.WindowsUserName; //要刪除的日誌和影片的用戶Windows
        _sid = sid;

    }

    public override void Execute()
    {
        try
        {
            _logger.Debug("$clearLogVideoJob Start");
            UserConfig userConfig = ServiceCenter.ConfigService.UserConfig;
            // With no user configuration the job does nothing and logs nothing further.
            if (userConfig == null)
            {
                return;
            }
            _logger.Verbose(_windowsUserName+" UserConfig:" + JsonConvert.SerializeObject(userConfig));

            //per user
            if (!TryGetLogPath(_sid, out string logPath))
            {
                return;
            }

            _logger.Verbose(_windowsUserName+" path:" + logPath);
            // Both passes read the same logPath; the log deletion task is started before the video
            // pass collects its candidates.
            ApplyClearPerUserLog(logPath, userConfig);

            ApplyClearPerUserVideo(_sid, logPath, userConfig);

        }
        catch (Exception ex)
        {
            _logger.Error(ex, "ClearLogVideoJob Execute failed");
        }
    }

    public void ApplyClearPerUserVideo(string sid, string logPath, UserConfig userConfig)
    {

        // The video pass runs only when the switch is on and the day count is strictly positive.
        if ((!userConfig.EnableVideoStorageByDay) || (userConfig.VideoStorageMaxDay <= 0))
        {
            return;
        }

        // May be null when the folder is missing or enumeration fails; ApplyDeleteVideos treats
        // null like an empty list.
        List<DeleteFileInfo> videoFiles = GetPerUserDeleteVideos(sid, logPath, userConfig.VideoStorageMaxDay);

        // The task is discarded, so nothing waits for it; per-file errors are caught and logged
        // inside it.
        _ = Task.Run(() =>
        {
            ApplyDeleteVideos(sid, videoFiles);
        });
    }

    private void ApplyDeleteVideos(string sid, IReadOnlyCollection<DeleteFileInfo> videoFiles)
    {
        if ((videoFiles == null) || (!videoFiles.Any()))
        {
            return;
        }

        foreach (DeleteFileInfo file in videoFiles)
        {
            try
            {
                // Removing the folder recursively also removes every other file in it, including
                // newer ones.
                if (file.DeleteFolder)
                {
                    Directory.Delete(file.Folder, true);
                    _logger.Verbose($"windowsUserName {_windowsUserName} delete folder:{file.Folder} succeed");
                }
                else
                {
                    // Several candidates can share one folder, so a later entry may point into a
                    // folder that is already deleted; the resulting DirectoryNotFoundException is
                    // ignored.
                    File.Delete(file.Path);
                    _logger.Verbose($"windowsUserName {_windowsUserName} delete file:{file.Path} succeed");
                }
            }
            catch (DirectoryNotFoundException) { }
            catch (Exception e)
            {
                _logger.Error(e, $"delete video:{file.Path} or folder:{file.DeleteFolder} failed");
            }
        }
    }

    public void ApplyClearPerUserLog(string logPath, UserConfig userConfig)
    {
        // Same rule as the video pass: enabled and a strictly positive day count.
        if ((!userConfig.EnableLogStorageByDay) || (userConfig.LogStorageMaxDay <= 0))
        {
            return;
        }

        List<DeleteFileInfo> logFiles = GetPerUserDeleteLogs(logPath, userConfig.LogStorageMaxDay);

        _ = Task.Run(() =>
        {
            ApplyDeleteLogs(logFiles);
        });
    }

    private void ApplyDeleteLogs(IReadOnlyCollection<DeleteFileInfo> logFiles)
    {
        if ((logFiles == null) || (!logFiles.Any()))
        {
            return;
        }

        foreach (DeleteFileInfo file in logFiles)
        {
            try
            {
                if (file.DeleteFolder)
                {
                    Directory.Delete(file.Folder, true);
                    _logger.Verbose($"windowsUserName {_windowsUserName} delete folder:{file.Folder} succeed");
                }
                else
                {
                    File.Delete(file.Path);

                    // After each log file is deleted, every .jpg directly in that file's folder is
                    // removed as well, whatever its age; subfolders are not searched.
                    var directoryPath = Path.GetDirectoryName(file.Path);
                    var images = Directory.GetFiles(directoryPath, "*.jpg");
                    if (images != null && images.Any())
                    {
                        foreach (string pic in images)
                        {
                            File.Delete(pic);
                        }
                    }
                    
                    _logger.Verbose($"windowsUserName {_windowsUserName} delete file:{file.Path} succeed");
                }
            }
            catch (DirectoryNotFoundException) { }
            catch (Exception e)
            {
                _logger.Error(e, $"windowsUserName {_windowsUserName} delete file:{file.Path} or folder:{file.DeleteFolder} failed");
            }
        }
    }

    private List<DeleteFileInfo> GetPerUserDeleteLogs(string logPath, int logStorageMaxDay)
    {
        DirectoryInfo logBaseDirInfo = new DirectoryInfo(logPath);
        if (!logBaseDirInfo.Exists)
        {
            return null;
        }

        try
        {
            // Collects .log and .jpg files at any depth, ignoring case. A file qualifies when its
            // age in days is greater than the limit: with a limit of 7, a file last written 7.5
            // days ago is taken and one written exactly 7 days ago is kept. Its folder is flagged
            // for removal only when the folder has no .log directly inside it and no .jpg at any
            // depth.
            List<DeleteFileInfo> logFiles = logBaseDirInfo.EnumerateFiles("*.*", SearchOption.AllDirectories)
                .Where(p => (p.Extension.Equals(".log",StringComparison.OrdinalIgnoreCase)||p.Extension.Equals(".jpg",StringComparison.OrdinalIgnoreCase)))
                .Select(f => new DeleteFileInfo()
                {
                    LastWriteTime = f.LastWriteTime,
                    Path = f.FullName,
                    DeleteFolder = !(f.Directory?.EnumerateFiles("*.log").Any() == true||f.Directory?.EnumerateFiles("*.jpg",SearchOption.AllDirectories).Any() == true),
                    Folder =f.Directory?.FullName
                })
                .Where(f => (DateTime.Now - f.LastWriteTime).TotalDays > logStorageMaxDay).ToList();

            _logger.Debug($"windowsUserName {_windowsUserName} more than {logStorageMaxDay} days log Count {logFiles.Count} ");
            return logFiles;
        }
        catch (Exception e)
        {
            _logger.Error(e, $"get folder {logPath} log failed");
            return null;
        }
    }

    private List<DeleteFileInfo> GetPerUserDeleteVideos(string sid, string logPath, int videoStorageMaxDay)
    {
        DirectoryInfo logBaseDirInfo = new DirectoryInfo(logPath);
        if (!logBaseDirInfo.Exists)
        {
            return null;
        }

        try
        {
            // Same age rule as the logs, applied to .mp4 files at any depth. The folder flag
            // depends only on .mp4 files directly inside that folder.
            List<DeleteFileInfo> videoFiles = logBaseDirInfo.EnumerateFiles("*.mp4", SearchOption.AllDirectories)
                .Select(f => new DeleteFileInfo()
                {
                    LastWriteTime = f.LastWriteTime,
                    Path = f.FullName,
                    DeleteFolder = !(f.Directory?.EnumerateFiles("*.mp4").Any() == true),
                    Folder = f.Directory?.FullName
                }).Where(f => (DateTime.Now - f.LastWriteTime).TotalDays > videoStorageMaxDay)
                .ToList();

            _logger.Debug($"windowsUserName {_windowsUserName} more than {videoStorageMaxDay} days video Count {videoFiles.Count} ");
            return videoFiles;
        }
        catch (Exception e)
        {
            _logger.Error(e, $"get folder {logPath} video failed");
            return null;
        }
    }

    /// <summary>
    /// The user's job log folder, which holds the logs, screenshots and videos of every run.
    /// </summary>
    private bool TryGetLogPath(string sid, out string logPath)
    {
        // A null data path makes Path.Combine throw, and the catch in Execute logs that failure.
        logPath = Path.Combine(PlatformFactory.UserManager.GetRobotDataPath(sid), PathInfos.RelativeJobLogPath);
        return logPath != null;
    }
}
