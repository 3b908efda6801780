// Stand-in replacement of CoreWCF (not served by the package registry): only the members that
// Velrirex.Robot.Platform.IPCMigration calls. Session state, the operation context, the exceptions
// and the net.tcp binding.
namespace CoreWCF
{
    public enum CommunicationState
    {
        Created,
        Opening,
        Opened,
        Closing,
        Closed,
        Faulted
    }

    /// <summary>
    /// A session channel as the service sees it, e.g. the callback channel of a client.
    /// </summary>
    public interface ICommunicationObject
    {
        CommunicationState State { get; }

        event EventHandler Closing;
    }

    /// <summary>
    /// The context of the operation running on this flow: the host sets it around each call.
    /// </summary>
    public sealed class OperationContext
    {
        private static readonly AsyncLocal<OperationContext> current = new AsyncLocal<OperationContext>();

        private readonly object _callbackChannel;

        public OperationContext(object callbackChannel)
        {
            _callbackChannel = callbackChannel;
        }

        public static OperationContext Current
        {
            get => current.Value;
            set => current.Value = value;
        }

        public T GetCallbackChannel<T>() => (T)_callbackChannel;
    }

    public class FaultException : System.ServiceModel.FaultException
    {
        public FaultException(string reason) : base(reason)
        {
        }
    }

    public class EndpointNotFoundException : System.ServiceModel.EndpointNotFoundException
    {
        public EndpointNotFoundException(string message) : base(message)
        {
        }
    }

    public enum SecurityMode
    {
        None,
        Transport
    }

    public class NetTcpBinding : Channels.Binding
    {
        public NetTcpBinding(SecurityMode securityMode)
        {
            SecurityMode = securityMode;
        }

        public SecurityMode SecurityMode { get; }

        public long MaxBufferPoolSize { get; set; }

        public int MaxBufferSize { get; set; }

        public long MaxReceivedMessageSize { get; set; }
    }
}
