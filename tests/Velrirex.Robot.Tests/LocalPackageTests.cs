/*
 * Covers the local package store in two ways. Over the service fixture, packages are published
 * through the web API and imported, listed, counted and deleted by a monitor. Directly, a
 * LocalPackageService taken from a ServiceCenter for the current user enforces the store's rules.
 * Each test instance gets a temporary folder for its packages and a package name unique to it, so
 * tests sharing the store see only their own versions. Dispose removes the folder.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Text.Json;
using BraleVex.DataContract.Robot;
using Velrirex.Robot.Common.Enums;
using Velrirex.Robot.Service.Abstractions.Worker;
using Velrirex.Robot.Service.Worker;
using Xunit;

namespace Velrirex.Robot.Tests;

/// <summary>
/// Local packages published through the running service's web API and imported, listed and deleted
/// by a monitor over net.tcp; the store's rules through the user's own service center.
/// </summary>
[Collection("net.tcp")]
public class LocalPackageTests(ServiceFixture service) : IClassFixture<ServiceFixture>, IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory("lp").FullName;
    private readonly string _name = "flow-" + Guid.NewGuid().ToString("N");

    public void Dispose() => Directory.Delete(_dir, true);

    /// <summary>
    /// Each call writes a new file with a random name. Different text gives different file
    /// contents, which the duplicate-version test relies on.
    /// </summary>
    private string Dgs(string text = "{}") => WorkflowPackageTests.MakePackage(_dir, Guid.NewGuid() + ".dgs", ("VelrirexRPA.json", text));

    private Task<(HttpStatusCode Status, JsonElement Body)> Publish(string version, string filePath) =>
        service.Call(HttpMethod.Post, "packages", JsonSerializer.Serialize(new { name = _name, version, filePath, publishUser = "tester" }));

    /// <summary>
    /// A ServiceCenter built with nulls for the current user. The direct count checks expect it to
    /// see the versions the running service stored.
    /// </summary>
    private static ILocalPackageService Packages() => new ServiceCenter(null, new UserContext(Environment.UserName), null).LocalPackageService;

    [Fact]
    public async Task PublishedAndImportedVersions_AreListedCountedAndDeleted()
    {
        await Publish("1.2.0", Dgs());
        // Only the second publish's body is kept, because its id is the one deleted below.
        var (status, body) = await Publish("1.10.0", Dgs());
        Assert.Equal(HttpStatusCode.OK, status);
        var monitor = service.Monitor(out var id);
        try
        {
            var keys = new BlockingCollection<string>();
            // BlockingCollection lets the test wait for a refresh-key push from a WCF thread with
            // a timeout through TryTake.
            monitor.OnSendLocalPackagesRefreshKeyEvent += keys.Add;
            // Imports raw file bytes rather than a path, and must answer error code 0 and push a
            // refresh key.
            Assert.Equal(0, monitor.ImportLocalPackage(id, new ImportPackageRequest { Name = _name, Version = "1.9.0", DgsFile = File.ReadAllBytes(Dgs()) }).ErrorCode);
            Assert.True(keys.TryTake(out var key, 5000));

            var package = Assert.Single(monitor.GetLocalPackagesV2(id, new GetLocalPackagesRequest { SearchKey = _name }).Result);
            // The versions are sorted as strings before comparing, so the store's own order does
            // not matter; "1.10.0" sorts before "1.2.0" because '1' precedes '2' at the third
            // character.
            Assert.Equal(["1.10.0", "1.2.0", "1.9.0"], package.Versions.Select(v => v.Version).Order());
            Assert.Equal(1, monitor.GetLocalPackageCount(id, new GetLocalPackagesRequest { SearchKey = _name }).Result);
            // The expected maximum 1.10.0 over 1.9.0 holds only if versions are compared by number
            // rather than as text.
            Assert.Equal("1.10.0", monitor.GetLocalPackageMaxVersion(id, new GetLocalPackageMaxVersionRequest { Name = _name }).Result);

            // Deletes 1.10.0 by the id its publish answered. A new and different refresh key must
            // follow, and the maximum falls back to 1.9.0.
            monitor.DeleteLocalPackageVersion(id, new DeleteLocalPackageVersionRequest { Id = body.GetProperty("result").GetString() });
            Assert.True(keys.TryTake(out var newKey, 5000));
            Assert.NotEqual(key, newKey);
            package = Assert.Single(monitor.GetLocalPackagesV2(id, new GetLocalPackagesRequest { SearchKey = _name }).Result);
            Assert.Equal(["1.2.0", "1.9.0"], package.Versions.Select(v => v.Version).Order());
            Assert.Equal("1.9.0", monitor.GetLocalPackageMaxVersion(id, new GetLocalPackageMaxVersionRequest { Name = _name }).Result);
        }
        finally
        {
            monitor.ConnectionAdapter.DisConnect();
        }
    }

    [Fact]
    public async Task Publish_FileThatIsNotAPackage_AnswersAnErrorAndStoresNothing()
    {
        var path = Path.Combine(_dir, "text.dgs");
        File.WriteAllText(path, "not a package");

        Assert.Equal(HttpStatusCode.BadRequest, (await Publish("1.0.0", path)).Status);
        // The name is unique to this test, so a count of zero shows the rejected file stored
        // nothing.
        Assert.Equal(0, Packages().GetPackageVersionCount(_name));
    }

    [Fact]
    public async Task Publish_WithoutFilePath_AnswersTheMissingArgument()
    {
        var (status, body) = await Publish("1.0.0", null);

        Assert.Equal(HttpStatusCode.BadRequest, status);
        // The expected text is the standard ArgumentNullException message for a null FilePath.
        Assert.Equal("Value cannot be null. (Parameter 'FilePath')", body.GetProperty("message").GetString());
    }

    [Fact]
    public async Task Publish_ExistingVersion_SameFileAnswersItsIdAnotherFileIsRefused()
    {
        var file = Dgs();
        var id = (await Publish("1.0.0", file)).Body.GetProperty("result").GetString();

        // Publishing the same version of the same file again answers the existing id. The same
        // version with other contents is refused, and only one version remains.
        Assert.Equal(id, (await Publish("1.0.0", file)).Body.GetProperty("result").GetString());
        Assert.Equal(HttpStatusCode.BadRequest, (await Publish("1.0.0", Dgs("{\"other\":1}"))).Status);
        Assert.Equal(1, Packages().GetPackageVersionCount(_name));
    }

    [Fact]
    public void GetVersions_PagesNewestFirst()
    {
        var packages = Packages();
        foreach (var version in new[] { "1.0", "2.0", "3.0" })
        {
            packages.Import(_name, version, Dgs(), null, "tester", null);
        }

        // With three versions and a page size of 2, page 1 holds the two newest, 3.0 and 2.0, and
        // page 2 holds only 1.0.
        Assert.Equal(["3.0", "2.0"], packages.GetVersions(_name, 1, 2).Select(p => p.Version));
        Assert.Equal("1.0", Assert.Single(packages.GetVersions(_name, 2, 2)).Version);
    }

    [Fact]
    public async Task ClickniumPackage_KeepsItsTypeForArgumentsAndSavedFile()
    {
        // A zip package whose project.json sets a project type, with a script and an arguments
        // file whose Dest becomes the argument's name.
        var file = File.ReadAllBytes(WorkflowPackageTests.MakePackage(_dir, "tool.zip",
            ("project.json", "{\"ProjectName\":\"tool\",\"ProjectType\":\"clicknium\"}"),
            ("tool", "#!/bin/sh"),
            ("arguments.json", "[{\"Alias\":\"-c\",\"Dest\":\"count\",\"Default\":\"3\",\"Type\":\"int\"}]")));
        var packages = Packages();

        // Import here takes the file's bytes, and the id it returns is read back through GetById.
        var package = packages.GetById(packages.Import(_name, "1.0.0", file, null, "tester", null));
        Assert.Equal(PackageType.Clicknium, package.Type);
        Assert.Equal("count", Assert.Single(package.Arguments).Name);
        // The package is saved into the given folder under the given name with a .zip extension,
        // and must match the imported bytes exactly.
        var saved = await packages.SaveToFileById(package.Id, Path.Combine(_dir, "run"), "job");
        Assert.Equal(Path.Combine(_dir, "run", "job.zip"), saved);
        Assert.Equal(file, File.ReadAllBytes(saved));
    }
}
