/*
 * Pairs a Windows user name with its user key.
 */
namespace Velrirex.Robot.Service.Abstractions.Model
{
    public class WindowsUser
    {
        public string Name { get; set; }
        public string UserKey { get; set; }
    }
}
