// Stand-in replacement of CoreWCF (not served by the package registry): only the members that
// Velrirex.Robot.Platform.IPCMigration calls. Service descriptions, behaviours and error handlers.
using System.Collections.ObjectModel;
using CoreWCF.Channels;
using CoreWCF.Description;
using CoreWCF.Dispatcher;

namespace CoreWCF
{
    /// <summary>
    /// Concrete here, while CoreWCF's ServiceHostBase is abstract.
    /// </summary>
    public class ServiceHostBase
    {
        public Collection<ChannelDispatcher> ChannelDispatchers { get; } = new Collection<ChannelDispatcher>();
    }
}

namespace CoreWCF.Dispatcher
{
    public interface IErrorHandler
    {
        bool HandleError(Exception error);

        void ProvideFault(Exception error, MessageVersion version, ref Message fault);
    }

    public class ChannelDispatcher
    {
        public Collection<IErrorHandler> ErrorHandlers { get; } = new Collection<IErrorHandler>();
    }
}

namespace CoreWCF.Description
{
    public interface IServiceBehavior
    {
        void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase);

        void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase,
            Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters);

        void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase);
    }

    public class ServiceDescription
    {
        public ServiceDescription(Type serviceType)
        {
            ServiceType = serviceType;
        }

        public Type ServiceType { get; }

        public Collection<ServiceEndpoint> Endpoints { get; } = new Collection<ServiceEndpoint>();
    }

    public class ServiceEndpoint
    {
        /// <summary>
        /// This stub takes the contract interface type and a plain address string, where CoreWCF
        /// takes a ContractDescription and an EndpointAddress.
        /// </summary>
        public ServiceEndpoint(Type contract, Binding binding, string address)
        {
            Contract = contract;
            Binding = binding;
            Address = address;
        }

        public Type Contract { get; }

        public Binding Binding { get; }

        public string Address { get; }
    }
}
