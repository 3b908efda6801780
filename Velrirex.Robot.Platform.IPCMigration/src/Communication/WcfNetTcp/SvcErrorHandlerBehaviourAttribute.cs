/*
 * Service behavior attribute that installs an error handler on every channel dispatcher of a host.
 * ApplyDispatchBehavior creates one instance of the given type through its parameterless
 * constructor and adds that single instance to each ChannelDispatcher, so all channels share one
 * handler. The type must implement IErrorHandler or the cast throws. Validate and
 * AddBindingParameters do nothing.
 */
using System.Collections.ObjectModel;
using CoreWCF;
using CoreWCF.Channels;
using CoreWCF.Description;
using CoreWCF.Dispatcher;

namespace Velrirex.Robot.Platform.IPCMigration.Communication.WcfNetTcp
{
    public class SvcErrorHandlerBehaviourAttribute : Attribute, IServiceBehavior
    {
        private readonly Type _errorHandlerType;

        public SvcErrorHandlerBehaviourAttribute(Type errorHandlerType)
        {
            _errorHandlerType = errorHandlerType;
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase,
            Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            var h = (IErrorHandler)Activator.CreateInstance(_errorHandlerType);
            foreach (var item in serviceHostBase.ChannelDispatchers)
            {
                if (item is ChannelDispatcher cd)
                {
                    cd.ErrorHandlers.Add(h);
                }
            }
        }
    }
}
