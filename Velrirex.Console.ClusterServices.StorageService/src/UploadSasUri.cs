/*
 * Pairs an upload URI with a dictionary of headers.
 */
using System.Collections.Generic;

namespace Velrirex.Console.ClusterServices.StorageService
{
    public class UploadSasUri
    {
        public string Uri { get; set; }
        public Dictionary<string, string> Headers { get; set; }

        /// <summary>
        /// Leaves Headers null, unlike the other constructor.
        /// </summary>
        public UploadSasUri()
        {

        }

        public UploadSasUri(string uri, Dictionary<string, string> headers = null)
        {
            Uri = uri;
            // A null headers argument becomes an empty dictionary.
            Headers = headers != null ? headers : new Dictionary<string, string>();
        }
    }
}
