/*
 * Holds a named value plus a source kind and source value for it.
 */
namespace Velrirex.Console.ClusterServices.StorageService
{
    public class MultiUploadPartResponseData
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public MultiUploadPartResponseDataType FromType { get; set; }
        public string FromValue { get; set; }
    }
}
