/*
 * Lists the storage error codes; the first is 1 and each later member counts up by one, so
 * CallServerError is 12.
 */
namespace Velrirex.Console.ClusterServices.StorageService
{
    public enum StorageExceptionCode
    {
        InvalidParam = 1,
        LostGroup,
        LostFileName,
        InvalidGroup,
        InvalidFileName,
        GroupNotExists,
        BlobNotExists,
        InvalidOperateResult,
        BlobAlreadyExists,
        InvalidWhenConflict,
        InvalidStream,
        CallServerError
    }
}
