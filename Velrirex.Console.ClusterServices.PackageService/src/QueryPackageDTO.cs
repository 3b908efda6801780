namespace Velrirex.Console.ClusterServices.PackageService
{
    /// <summary>
    /// Package queries of the V1 robot hub.
    /// </summary>
    public class QueryPackageRequestDTO
    {
    }

    public class QueryPackageResponseDTO
    {
    }

    public class QueryPackageVersionRequestDTO
    {
    }

    public class QueryPackageVersionResponseDTO
    {
    }
}
