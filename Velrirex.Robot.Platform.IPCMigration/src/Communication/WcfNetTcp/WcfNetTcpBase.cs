/*
 * Gives WCF-based communication classes a shared logger and one wrapper, HandleException, that
 * runs a delegate and logs any exception it throws with its message, inner or fault-reason text
 * and stack trace, then optionally runs a recovery callback. Subclasses pass the logger in through
 * the constructor and may override the wrapper.
 */
using CoreWCF;
using SharedResources;

namespace Velrirex.Robot.Platform.IPCMigration.Communication.WcfNetTcp
{
    public abstract class WcfNetTcpBase
    {
        protected readonly VelrirexLogger Logger;

        protected WcfNetTcpBase(VelrirexLogger log)
        {
            // A null logger fails here at construction, so Logger is set from then on.
            this.Logger = log ?? throw new ArgumentNullException(nameof(log));
        }

        /// <summary>
        /// Runs the action and logs any exception instead of rethrowing it; onException runs only
        /// after a caught error, and its own errors are dropped.
        /// </summary>
        protected virtual void HandleException(Action handleFactory, Action onException = null)
        {
            // Every catch sets this flag so the finally block can tell a caught error from a
            // normal return and run onException only after an error.
            bool hasHandled = false;
            try
            {
                // A null action does nothing, leaves hasHandled false and so skips onException.
                handleFactory?.Invoke();
            }
            catch (EndpointNotFoundException ex)
            {
                hasHandled = true;
                Logger?.Error(ex, "Error Message:{0}, Inner Exception Message:{1}, Error Stack Trace:{2}", ex.Message, ex.InnerException?.Message, ex.StackTrace);
            }
            catch (TimeoutException ex)
            {
                hasHandled = true;
                Logger?.Error(ex, "Error Message:{0}, Inner Exception Message:{1}, Error Stack Trace:{2}", ex.Message, ex.InnerException?.Message, ex.StackTrace);
            }
            catch (FaultException ex)
            {
                hasHandled = true;
                // For faults the reason text in the current culture is logged in place of an
                // inner-exception message.
                var reasonText = ex.Reason.GetMatchingTranslation()?.Text;
                Logger?.Error(ex, "Error Message:{0}, Inner Exception Message:{1}, Error Stack Trace:{2}", ex.Message, reasonText, ex.StackTrace);
            }
            catch (Exception ex)
            {
                hasHandled = true;
                Logger?.Error(ex, "Error Message:{0}, Inner Exception Message:{1}, Error Stack Trace:{2}", ex.Message, ex.InnerException?.Message, ex.StackTrace);
            }
            finally
            {
                if (hasHandled && onException != null)
                {
                    try
                    {
                        onException();
                    }
                    catch
                    {
                    }
                }
            }
        }
    }
}
