/*
 * Saves a shortcut: a name, and the package it runs given by id, name, version id and version. It
 * also holds the package source and the RunJobOptions to use, and all members start unset.
 */
using Velrirex.Robot.Service.Abstractions.Entity;
using Velrirex.Robot.Service.Abstractions.Service.Dto;

namespace Velrirex.Robot.Service.Abstractions.Service.Scheduler.Dto
{
    public class SaveShortcutRequest : UserRequestBase
    {
        public SaveShortcutRequest(string windowsUserName, string sid) : base(windowsUserName, sid)
        {
        }

        public string Id { get; set; }
        public string Name { get; set; }
        public string PackageId { get; set; }
        public string PackageName { get; set; }
        public string PackageVersionId { get; set; }
        public string PackageVersion { get; set; }
        public PackageSource PackageSource { get; set; }
        public RunJobOptions RunOptions { get; set; }
    }
}
