/*
 * Describes one upload step: its kind, verb, target URI and headers, plus optional fields for a
 * part byte range, combine content and part response data.
 */
using System.Collections.Generic;

namespace Velrirex.Console.ClusterServices.StorageService
{
    public class MultiUploadSasUriItem
    {
        public MultiUploadSasUriItemType Type { get; set; }
        public string Verb { get; set; }
        public string Uri { get; set; }
        public Dictionary<string, string> Headers { get; set; }

        public MultiUploadPartContent PartContent { get; set; }

        public string CombineContent { get; set; }
        
        /// <summary>
        /// Holds content as string key-value pairs, unlike the single string in CombineContent.
        /// </summary>
        public Dictionary<string, string> CombineByConsoleContent { get; set; } 

        public List<MultiUploadPartResponseData> PartResponseDatas { get; set; }
    }
}
