/*
 * Holds one entry from a prefix query: its name, URI, directory flag, content type, size, optional
 * creation time and group.
 */
using System;

namespace Velrirex.Console.ClusterServices.StorageService
{
    public class StoragePrefixQueryBlob
    {
        public string Name { get; set; }
        public string FileName { get; set; }
        public string Uri { get; set; }
        public bool IsDirectory { get; set; }
        public string ContentType { get; set; }
        public long Size { get; set; }
        /// <summary>
        /// Null when no creation time is set.
        /// </summary>
        public DateTimeOffset? CreatedAt { get; set; }
        public string GroupName { get; set; }
    }
}
