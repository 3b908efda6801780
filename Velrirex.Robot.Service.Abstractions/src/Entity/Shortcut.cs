/*
 * Saved shortcut that names a package by id, name, version id and version, together with its
 * source and the run options to use.
 */
namespace Velrirex.Robot.Service.Abstractions.Entity
{
    public class Shortcut
    {
        public string Id { get; set; } = System.Guid.NewGuid().ToString();

        public string Name { get; set; }

        public string PackageId { get; set; }

        public string PackageName { get; set; }

        public string PackageVersionId { get; set; }

        public string PackageVersion { get; set; }

        public PackageSource PackageSource { get; set; }

        public RunJobOptions RunOptions { get; set; }
    }
}
