/*
 * Names the package database connection string entry, "PackageDb".
 */
namespace Velrirex.Console.ClusterServices.PackageService
{
    public static class Constant
    {
        public const string DbConnStrName = "PackageDb";
    }
}
