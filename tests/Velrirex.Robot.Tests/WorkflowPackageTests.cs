/*
 * Writes small zip archives into a temporary folder, loads them through ZipPackageModel.Load and
 * checks the model type, file MD5, arguments and run-as-admin flag that result. It also checks
 * that an archive with no marker file is refused, and that exporting an entry that escapes the
 * target folder is refused before anything is written. xUnit creates a new instance for each test,
 * so each test gets its own folder, which Dispose deletes.
 */
using System.IO.Compression;
using System.Security.Cryptography;
using Velrirex.Robot.Common.Enums;
using Velrirex.Robot.Workflow.Package;
using Xunit;

namespace Velrirex.Robot.Tests;

/// <summary>
/// Loads and exports packages through the workflow part's own package model, with small archives
/// made in a temporary folder.
/// </summary>
public class WorkflowPackageTests : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory("pkg").FullName;

    public void Dispose() => Directory.Delete(_dir, true);

    internal static string MakePackage(string dir, string fileName, params (string Name, string Text)[] entries)
    {
        var path = Path.Combine(dir, fileName);
        using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
        {
            foreach (var (name, text) in entries)
            {
                // Each writer is disposed at the end of its iteration, before the next entry is
                // created, because an archive in Create mode can only write one entry at a time.
                using var writer = new StreamWriter(zip.CreateEntry(name).Open());
                writer.Write(text);
            }
        }
        // The using block has already closed the archive, so the file is complete when Load reads
        // it.
        return path;
    }

    /// <summary>
    /// Lowercase hex of the MD5 of the whole file, the format that package.Md5 is compared against.
    /// </summary>
    private static string Md5Of(string path) => Convert.ToHexString(MD5.HashData(File.ReadAllBytes(path))).ToLowerInvariant();

    [Fact]
    public void DgsPackage_LoadsTypeMd5ArgumentsAndRunAsAdmin()
    {
        // VelrirexRPA.json marks a dgs package, Direction 0 is expected to load as In, and
        // RunAsAdmin is read from the string True in the General settings.
        var path = MakePackage(_dir, "flow.dgs",
            ("VelrirexRPA.json", "{}"),
            ("arguments.json", "{\"Arguments\":[{\"Name\":\"city\",\"Type\":\"String\",\"Direction\":0,\"Default\":\"Paris\"}]}"),
            (".settings/project.settings.json", "{\"Settings\":[{\"SettingLocation\":\"General\",\"Properties\":[{\"Key\":\"RunAsAdmin\",\"Value\":\"True\"}]}]}"));

        using var package = ZipPackageModel.Load(path);

        Assert.IsType<DgsModel>(package);
        Assert.Equal(PackageType.VelrirexDgs, package.Type);
        Assert.Equal(Md5Of(path), package.Md5);
        var argument = Assert.Single(package.Arguments);
        Assert.Equal(("city", "Paris", Direction.In), (argument.Name, argument.Default, argument.Direction));
        Assert.True(package.IsRunAsAdmin);
    }

    [Fact]
    public void ClickniumZipPackage_LoadsTypeMd5ArgumentsAndRunAsAdmin()
    {
        // A project.json with ProjectType clicknium marks this kind of package; the argument is
        // named by Dest, and its Default of 3 is expected in both Default and DefaultValue.
        var path = MakePackage(_dir, "tool.zip",
            ("project.json", "{\"ProjectName\":\"tool\",\"ProjectType\":\"clicknium\"}"),
            ("tool", "#!/bin/sh"),
            ("arguments.json", "[{\"Alias\":\"-c\",\"Dest\":\"count\",\"Default\":\"3\",\"Type\":\"int\"}]"));

        using var package = ZipPackageModel.Load(path);

        Assert.IsType<ClickniumPackageModel>(package);
        Assert.Equal(PackageType.Clicknium, package.Type);
        Assert.Equal(Md5Of(path), package.Md5);
        var argument = Assert.Single(package.Arguments);
        Assert.Equal(("count", "3", "3", Direction.In), (argument.Name, argument.Default, argument.DefaultValue, argument.Direction));
        // There are no settings in the archive, so run-as-admin stays null rather than false.
        Assert.Null(package.IsRunAsAdmin);
    }

    [Fact]
    public void PackageWithoutMarkerFile_IsRefused()
    {
        var path = MakePackage(_dir, "other.zip", ("readme.txt", "no project here"));

        Assert.Throws<InvalidPackageException>(() => ZipPackageModel.Load(path));
    }

    [Fact]
    public void Export_RefusesEntryOutsideTargetFolder()
    {
        // Seen from the out folder, ../escaped.txt resolves to _dir itself, outside the export
        // target.
        var path = MakePackage(_dir, "escape.dgs", ("VelrirexRPA.json", "{}"), ("../escaped.txt", "outside"));
        using var package = ZipPackageModel.Load(path);
        var target = Path.Combine(_dir, "out");

        Assert.Throws<InvalidPackageException>(() => package.Export(target));
        Assert.False(File.Exists(Path.Combine(_dir, "escaped.txt")));
        // Even the valid marker entry is not written, so the whole export is refused before any
        // file is extracted.
        Assert.False(File.Exists(Path.Combine(target, "VelrirexRPA.json")));
    }
}
