/*
 * Serializable request carrying a single package name string.
 */
namespace BraleVex.DataContract.Robot
{
    [System.Serializable]
    public class GetLocalPackageMaxVersionRequest
    {
        public string Name { get; set; }
    }
}
