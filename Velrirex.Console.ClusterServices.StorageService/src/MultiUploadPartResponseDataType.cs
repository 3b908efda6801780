/*
 * Lists the source kinds for part response data, numbered from 1.
 */
namespace Velrirex.Console.ClusterServices.StorageService
{
    public enum MultiUploadPartResponseDataType
    {
        None = 1,
        Header = 2,
        ContentHeader = 3,
        /// <summary>
        /// Content aliases ContentHeader, so both have the value 3.
        /// </summary>
        Content = ContentHeader,
    }
}
