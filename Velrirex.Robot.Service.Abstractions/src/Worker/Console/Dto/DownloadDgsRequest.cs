/*
 * Asks to download a package version to SaveTo. CustomProperties starts as an empty dictionary, so
 * callers can add entries directly.
 */
using System.Collections.Generic;

namespace Velrirex.Robot.Service.Abstractions.Worker.Console.Dto
{
    public class DownloadDgsRequest
    {
        public string PackageVersionId { get; set; }
        public string PackageId { get; set; }
        public string SaveTo { get; set; }

        public Dictionary<string, string> CustomProperties { get; set; } = new Dictionary<string, string>();
    }
}
