/*
 * Lists the upload item kinds; several names alias the same values.
 */
namespace Velrirex.Console.ClusterServices.StorageService
{
    public enum MultiUploadSasUriItemType
    {
        SingleFile = 1,
        MultiPart = 2,
        Combine = 3,
        CombineByConsole = 4,
        /// <summary>
        /// Singlefile, Multipart, Block and CombineByString reuse the values 1, 2, 2 and 3.
        /// </summary>
        Singlefile = SingleFile,
        Multipart = MultiPart,
        Block = MultiPart,
        CombineByString = Combine,
    }
}
