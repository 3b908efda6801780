/*
 * Holds a byte range and a part number that describe one upload part.
 */
namespace Velrirex.Console.ClusterServices.StorageService
{
    public class MultiUploadPartContent
    {
        public long StartPos { get; set; }
        public long Length { get; set; }
        public int PartNumber { get; set; }
    }
}
