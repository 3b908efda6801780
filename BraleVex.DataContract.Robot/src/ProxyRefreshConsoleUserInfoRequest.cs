/*
 * Empty request type; it carries no data beyond its type.
 */
namespace BraleVex.DataContract.Robot
{
    public class ProxyRefreshConsoleUserInfoRequest
    {
        
    }
}
