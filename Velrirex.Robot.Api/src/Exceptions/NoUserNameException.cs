/*
 * Exception whose fixed message reports that no user information was passed.
 */
namespace Velrirex.Robot.Api.Exceptions
{
    public class NoUserNameException:Exception
    {
        public NoUserNameException():base("未传用户信息")
        {
            
        }
    }
}
