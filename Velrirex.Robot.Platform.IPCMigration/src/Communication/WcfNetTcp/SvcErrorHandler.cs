/*
 * Reports every error as handled and turns exceptions that are not already FaultExceptions into
 * SOAP faults that carry only the exception's message; existing FaultExceptions pass through with
 * the message left untouched.
 */
using CoreWCF;
using CoreWCF.Channels;
using CoreWCF.Dispatcher;

namespace Velrirex.Robot.Platform.IPCMigration.Communication.WcfNetTcp
{
    public class SvcErrorHandler : IErrorHandler
    {
        public bool HandleError(Exception error)
        {
            return true;
        }

        public void ProvideFault(Exception error, MessageVersion version, ref Message msg)
        {
            if (error is FaultException faultException)
            {
                return;
            }

            var exp = new FaultException(error.Message);
            var f = exp.CreateMessageFault();
            msg = Message.CreateMessage(version, f, exp.Action);
        }
    }
}
