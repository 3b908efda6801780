/*
 * Async interceptor that turns a WorkerException thrown by a UserWorker method into a
 * RobotServiceException. The new exception carries a message localized to the worker's culture,
 * and the error is first reported to telemetry. The two overrides treat Task and Task<TResult>
 * methods alike. Any other exception, or one from a non-UserWorker proxy, propagates unchanged.
 */
using Velrirex.Robot.Localization;
using Velrirex.Robot.Service.Abstractions.Service.Exceptions;
using Velrirex.Robot.Service.Abstractions.Worker;
using Castle.DynamicProxy;
using Velrirex.Robot.Common.Telemetry;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velrirex.Robot.Service.Manager;

namespace Velrirex.Robot.Service.Worker.Interceptor
{
    internal sealed class ExceptionInterceptor : AsyncInterceptorBase
    {
        /// <summary>
        /// Awaiting proceed is what lets exceptions from the asynchronous part of the call be
        /// caught here.
        /// </summary>
        protected override async Task InterceptAsync(IInvocation invocation, IInvocationProceedInfo proceedInfo, Func<IInvocation, IInvocationProceedInfo, Task> proceed)
        {
            try
            {
                await proceed(invocation, proceedInfo).ConfigureAwait(false);
            }
            catch (WorkerException ex)
            {
                if (invocation?.Proxy is UserWorker worker)
                {
                    var culture = worker.Culture;
                    // The localized text may be null; the thrown exception then falls back to
                    // ex.Message.
                    string? message = ResourceManager.GetErrorMessage(ex, culture);
                    worker.Telemetry?.ReportException(ExceptionMainType.Service, ex, null, new Dictionary<string, string>
                    {
                        ["ErrorCode"] = ((int)ex.ErrorCode).ToString(),
                        ["CulturedMessage"] = message
                    });
                    throw new RobotServiceException(ex.ErrorCode, message ?? ex.Message, ex);
                }
                // A bare throw keeps the original stack trace when the proxy is not a UserWorker.
                throw;
            }
        }

        /// <summary>
        /// Same translation for methods returning Task&lt;TResult&gt;; on success the result passes
        /// through untouched.
        /// </summary>
        protected override async Task<TResult> InterceptAsync<TResult>(IInvocation invocation, IInvocationProceedInfo proceedInfo, Func<IInvocation, IInvocationProceedInfo, Task<TResult>> proceed)
        {
            try
            {
                return await proceed(invocation, proceedInfo).ConfigureAwait(false);
            }
            catch (WorkerException ex)
            {
                if (invocation?.Proxy is UserWorker worker)
                {
                    var culture = worker.Culture;
                    string? message = ResourceManager.GetErrorMessage(ex, culture);
                    worker.Telemetry?.ReportException(ExceptionMainType.Service, ex, null, new Dictionary<string, string>
                    {
                        ["ErrorCode"] = ((int)ex.ErrorCode).ToString(),
                        ["CulturedMessage"] = message
                    });
                    throw new RobotServiceException(ex.ErrorCode, message ?? ex.Message, ex);
                }
                throw;
            }
        }
    }
}
