/*
 * Serializable request with one optional search keyword string.
 */
namespace BraleVex.DataContract.Robot
{
    [System.Serializable]
    public class GetLocalPackagesRequest
    {
        /// <summary>
        /// 搜索关键词
        /// </summary>
        public string SearchKey { get; set; }
    }
}
