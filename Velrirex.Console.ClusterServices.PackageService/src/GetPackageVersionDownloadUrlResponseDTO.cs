namespace Velrirex.Console.ClusterServices.PackageService
{
    /// <summary>
    /// Where a package version is downloaded from, with the hash of its file.
    /// </summary>
    public class GetPackageVersionDownloadUrlResponseDTO
    {
        public string Uri { get; set; }

        public string HashValue { get; set; }
    }
}
