/*
 * Marker for worker methods that must pass an activation check before they run, with one flag for
 * console-activated workers.
 */
using System;

namespace Velrirex.Robot.Service.Worker.Attributes
{
    /// <summary>
    /// worker 需要授权的内部方法，调用前会检查是否已激活
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class AuthorizeAttribute : Attribute
    {
        /// <summary>
        /// 如果使用console激活，在连接丢失时，会抛异常，默认为false
        /// </summary>
        public bool MustOnlineIfActivateByConsole { get; }

        /// <summary>
        /// Defaults to false, so a bare [Authorize] checks activation only.
        /// </summary>
        public AuthorizeAttribute(bool mustOnlineIfActivateByConsole = false)
        {
            MustOnlineIfActivateByConsole = mustOnlineIfActivateByConsole;
        }
    }
}
