namespace Velrirex.Robot.ConsoleAPI.V4.Dto;

/// <summary>
/// DownaloadUrl is spelled as it stands, and renaming it changes the serialized property name.
/// </summary>
internal class PackageDownloadInfo
{
    public string DownaloadUrl { get; set; }
    public string HashValue { get; set; }
}
