namespace BraleVex.DataContract.Robot
{
    /// <summary>
    /// 控制台退出登录请求实体
    /// </summary>
    public class ProxyConsoleLogoutRequest
    {

    }
}
