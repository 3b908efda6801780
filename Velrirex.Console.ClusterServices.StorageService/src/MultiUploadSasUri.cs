/*
 * Wraps a list of upload items, which starts empty rather than null.
 */
using System.Collections.Generic;

namespace Velrirex.Console.ClusterServices.StorageService
{
    public class MultiUploadSasUri
    {
        public List<MultiUploadSasUriItem> Uris { get; set; } = new List<MultiUploadSasUriItem>();
    }
}
