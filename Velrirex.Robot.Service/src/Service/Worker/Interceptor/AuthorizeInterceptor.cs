/*
 * Castle DynamicProxy interceptor guarding UserWorker methods marked with AuthorizeAttribute.
 * Unmarked methods and other proxies pass straight through. Marked ones first require an activated
 * worker and, when the attribute asks, a live connection for console activation. Whether a method
 * is marked is found once by reflection and kept in a static cache shared by every instance.
 */
using Velrirex.Robot.Service.Abstractions.Worker;
using Velrirex.Robot.Service.Worker.Attributes;
using Castle.DynamicProxy;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;

namespace Velrirex.Robot.Service.Worker.Interceptor
{
    internal sealed class AuthorizeInterceptor : IInterceptor
    {
        /// <summary>
        /// Negative results are cached too, so unmarked methods are reflected on only once; entries
        /// are keyed by MethodInfo and never removed.
        /// </summary>
        private static readonly ConcurrentDictionary<MethodInfo, AuthorizeModel> HasAuthorizeAttributeMethods = new();

        public void Intercept(IInvocation invocation)
        {
            if (invocation.Proxy is not UserWorker worker)
            {
                invocation.Proceed();
                return;
            }
            if (!HasAuthorizeAttribute(invocation.Method, out var attribute))
            {
                invocation.Proceed();
                return;
            }
            // Activation is checked first, so an unactivated worker reports WorkerNotActiveYet
            // even when it is also disconnected.
            if (!worker.IsActivated)
            {
                throw new WorkerException(BraleVex.CommonLib.ErrorCodes.WorkerNotActiveYet);
            }
            // Only console activation needs the connection; a worker activated another way passes
            // even while disconnected.
            if (attribute?.MustOnlineIfActivateByConsole == true)
            {
                var activateType = worker.GetActivateType();
                if (activateType == Common.Enums.ActivateType.Console && !worker.IsConnected)
                {
                    throw new WorkerException(BraleVex.CommonLib.ErrorCodes.DisconnectWithConsole);
                }
            }
            invocation.Proceed();
        }

        private bool HasAuthorizeAttribute(MethodInfo? targetMethod, out AuthorizeAttribute? attribute)
        {
            attribute = null;
            // 如果已经存储过这个方法，直接判断是否有 [Authorize] 属性
            if (HasAuthorizeAttributeMethods.ContainsKey(targetMethod))
            {
                var model = HasAuthorizeAttributeMethods[targetMethod];
                attribute = model.Attribute;
                return model.NeedAuthorize;
            }

            // 通过反射获取自定义属性，存储数据
            var authorizeAttribute = (AuthorizeAttribute?)targetMethod?.GetCustomAttributes(typeof(AuthorizeAttribute), true)?.FirstOrDefault();
            var needAuthorize = authorizeAttribute != null;
            attribute = authorizeAttribute;
            // Two threads may reflect on the same method at once; TryAdd keeps the first entry,
            // and both computed the same answer.
            HasAuthorizeAttributeMethods.TryAdd(targetMethod, new AuthorizeModel
            {
                NeedAuthorize = needAuthorize,
                Attribute = authorizeAttribute
            });
            return needAuthorize;
        }

        private class AuthorizeModel
        {
            public bool NeedAuthorize { get; set; }
            public AuthorizeAttribute? Attribute { get; set; }
        }
    }
}
