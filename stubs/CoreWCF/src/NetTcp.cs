// Stand-in replacement of CoreWCF (not served by the package registry): only the members that
// Velrirex.Robot.Platform.IPCMigration calls. A net.tcp duplex session as the served WCF client
// speaks it: .NET Message Framing [MC-NMF] (preamble, sized envelopes, end and fault records)
// carrying SOAP 1.2 / WS-Addressing 1.0 messages in the binary session encoding of
// System.ServiceModel.Primitives. Each connection gets its own service instance; calls are
// dispatched concurrently, and the callback channel sends one-way messages on the same connection.
using System.Reflection;
using System.Text;
using System.Xml;
using CoreWCF.Configuration;
using CoreWCF.Description;
using CoreWCF.Dispatcher;
using Microsoft.AspNetCore.Connections;
using Microsoft.AspNetCore.Connections.Features;
using SysMessage = System.ServiceModel.Channels.Message;

namespace CoreWCF.Channels
{
    internal sealed class EndpointHost
    {
        public EndpointHost(ServiceEndpoint endpoint, Type serviceType, ChannelDispatcher dispatcher)
        {
            Path = PathOf(endpoint.Address);
            ServiceType = serviceType;
            Contract = ContractInfo.Get(endpoint.Contract);
            Dispatcher = dispatcher;
        }

        public string Path { get; }

        public Type ServiceType { get; }

        public ContractInfo Contract { get; }

        public ChannelDispatcher Dispatcher { get; }

        public static string PathOf(string address)
        {
            return "/" + (Uri.TryCreate(address, UriKind.Absolute, out var uri) ? uri.AbsolutePath : address).Trim('/');
        }
    }

    internal sealed class NetTcpConnectionHandler : ConnectionHandler
    {
        private readonly ServiceBuilder _builder;

        public NetTcpConnectionHandler(ServiceBuilder builder)
        {
            _builder = builder;
        }

        public override async Task OnConnectedAsync(ConnectionContext connection)
        {
            var session = new NetTcpSession(_builder.Hosts, connection.Transport.Input.AsStream(),
                connection.Transport.Output.AsStream());
            // When the host stops, the session ends as a closing service ends it: with an end record.
            var lifetime = connection.Features.Get<IConnectionLifetimeNotificationFeature>();
            using var stopping = lifetime.ConnectionClosedRequested.Register(() =>
            {
                session.Close(true);
                connection.Abort();
            });
            await session.RunAsync();
        }
    }

    internal sealed class NetTcpSession
    {
        // [MC-NMF] record types and values
        private const int VersionRecord = 0x00, ModeRecord = 0x01, ViaRecord = 0x02, KnownEncodingRecord = 0x03,
            ExtensibleEncodingRecord = 0x04, SizedEnvelopeRecord = 0x06, EndRecord = 0x07, FaultRecord = 0x08,
            UpgradeRequestRecord = 0x09, PreambleAckRecord = 0x0B, PreambleEndRecord = 0x0C,
            DuplexMode = 0x02, BinarySessionEncoding = 0x08;

        private const string FramingFaults = "http://schemas.microsoft.com/ws/2006/05/framing/faults/";

        private readonly List<EndpointHost> _hosts;
        private readonly Stream _input;
        private readonly Stream _output;
        private readonly byte[] _one = new byte[1];
        private readonly object _sendLock = new object();

        private readonly System.ServiceModel.Channels.BufferManager _buffers =
            System.ServiceModel.Channels.BufferManager.CreateBufferManager(1024 * 1024, int.MaxValue);

        private readonly System.ServiceModel.Channels.MessageEncoder _encoder =
            new System.ServiceModel.Channels.BinaryMessageEncodingBindingElement().CreateMessageEncoderFactory().CreateSessionEncoder();

        private EndpointHost _host;
        private object _instance;
        private CallbackChannel _callback;

        public NetTcpSession(List<EndpointHost> hosts, Stream input, Stream output)
        {
            _hosts = hosts;
            _input = input;
            _output = output;
        }

        public CommunicationState State { get; private set; } = CommunicationState.Opening;

        public System.ServiceModel.Channels.MessageVersion MessageVersion => _encoder.MessageVersion;

        public async Task RunAsync()
        {
            try
            {
                if (!await ReadPreambleAsync())
                {
                    return;
                }

                // This stub always creates the instance through its parameterless constructor,
                // while CoreWCF can take it from dependency injection when the service type is
                // registered there.
                _instance = Activator.CreateInstance(_host.ServiceType);
                _callback = _host.Contract.Callback == null ? null : CallbackChannel.Create(_host.Contract.Callback, this);
                lock (_sendLock)
                {
                    State = CommunicationState.Opened;
                    WriteRecord(PreambleAckRecord, null);
                }

                while (true)
                {
                    var record = await ReadByteAsync();
                    if (record == EndRecord)
                    {
                        Close(true);
                        return;
                    }

                    if (record != SizedEnvelopeRecord)
                    {
                        return;
                    }

                    // No size limit applies here, while CoreWCF's NetTcpBinding faults an envelope
                    // larger than MaxReceivedMessageSize, which is 65536 bytes by default.
                    var size = await ReadSizeAsync();
                    var buffer = _buffers.TakeBuffer(size);
                    await _input.ReadExactlyAsync(buffer, 0, size);
                    Receive(_encoder.ReadMessage(new ArraySegment<byte>(buffer, 0, size), _buffers));
                }
            }
            finally
            {
                Close(false);
            }
        }

        /// <summary>
        /// Sends a message as one sized envelope; throws once the session has ended.
        /// </summary>
        public void Send(SysMessage message)
        {
            lock (_sendLock)
            {
                if (State != CommunicationState.Opened)
                {
                    throw new System.ServiceModel.CommunicationObjectAbortedException("The net.tcp session has ended.");
                }

                var data = _encoder.WriteMessage(message, int.MaxValue, _buffers);
                try
                {
                    WriteRecord(SizedEnvelopeRecord, data);
                }
                finally
                {
                    _buffers.ReturnBuffer(data.Array);
                }
            }
        }

        /// <summary>
        /// Ends the session once: the callback channel raises Closing, then the end record is sent
        /// if asked.
        /// </summary>
        public void Close(bool sendEnd)
        {
            lock (_sendLock)
            {
                if (State == CommunicationState.Closing || State == CommunicationState.Closed)
                {
                    return;
                }

                State = CommunicationState.Closing;
            }

            _callback?.OnClosing();
            lock (_sendLock)
            {
                try
                {
                    if (sendEnd)
                    {
                        WriteRecord(EndRecord, null);
                    }
                }
                catch (Exception)
                {
                    // the client has already gone
                }

                State = CommunicationState.Closed;
            }
        }

        /// <summary>
        /// Reads the parameters here, in the order the messages came (the session's dictionary grows
        /// with them), and runs the operation on the pool.
        /// </summary>
        private void Receive(SysMessage message)
        {
            var action = message.Headers.Action;
            var messageId = message.Headers.MessageId;
            _host.Contract.ByAction.TryGetValue(action ?? string.Empty, out var operation);
            object[] args = null;
            Exception error = null;
            try
            {
                args = operation?.ReadArguments(message) ?? throw new System.ServiceModel.ActionNotSupportedException(
                    $"The message with Action '{action}' cannot be processed at the receiver.");
            }
            catch (Exception e)
            {
                error = e;
            }
            finally
            {
                message.Close();
            }

            // Each call starts on the pool without waiting for earlier calls, so calls on the
            // session's one instance can overlap. CoreWCF's default ConcurrencyMode.Single runs
            // them one at a time.
            _ = Task.Run(() => DispatchAsync(operation, args, error, messageId));
        }

        /// <summary>
        /// Runs one call; a request (one with a message id) gets the reply or the fault.
        /// </summary>
        private async Task DispatchAsync(OperationInfo operation, object[] args, Exception error, UniqueId messageId)
        {
            SysMessage reply;
            try
            {
                if (error != null)
                {
                    throw error;
                }

                OperationContext.Current = new OperationContext(_callback);
                var result = await operation.InvokeAsync(_instance, args);
                reply = operation.IsOneWay ? null : operation.CreateReply(MessageVersion, result);
            }
            catch (Exception e)
            {
                reply = OperationInfo.CreateFault(MessageVersion, e, _host.Dispatcher.ErrorHandlers);
            }

            if (reply == null || messageId == null)
            {
                return;
            }

            reply.Headers.RelatesTo = messageId;
            try
            {
                Send(reply);
            }
            catch (Exception)
            {
                // the client has gone before its reply
            }
        }

        private async Task<bool> ReadPreambleAsync()
        {
            string via = null;
            string fault = null;
            for (var record = await ReadByteAsync(); record != PreambleEndRecord; record = await ReadByteAsync())
            {
                switch (record)
                {
                    case VersionRecord:
                        await ReadByteAsync();
                        await ReadByteAsync();
                        break;
                    case ModeRecord:
                        var mode = await ReadByteAsync();
                        fault ??= mode == DuplexMode ? null : "UnsupportedMode";
                        break;
                    case ViaRecord:
                        via = await ReadStringAsync();
                        break;
                    case KnownEncodingRecord:
                        var encoding = await ReadByteAsync();
                        fault ??= encoding == BinarySessionEncoding ? null : "ContentTypeInvalid";
                        break;
                    case ExtensibleEncodingRecord:
                        await ReadStringAsync();
                        fault ??= "ContentTypeInvalid";
                        break;
                    case UpgradeRequestRecord:
                        // Only SecurityMode.None: no stream upgrade (Windows or TLS) is offered.
                        await ReadStringAsync();
                        WriteFault("UpgradeInvalid");
                        return false;
                    default:
                        return false;
                }
            }

            _host = _hosts.FirstOrDefault(h => via != null &&
                string.Equals(h.Path, EndpointHost.PathOf(via), StringComparison.OrdinalIgnoreCase));
            fault ??= _host == null ? "EndpointNotFound" : null;
            if (fault != null)
            {
                WriteFault(fault);
                return false;
            }

            return true;
        }

        private void WriteFault(string fault)
        {
            var text = Encoding.UTF8.GetBytes(FramingFaults + fault);
            lock (_sendLock)
            {
                WriteRecord(FaultRecord, new ArraySegment<byte>(text));
            }
        }

        /// <summary>
        /// A record type, then for a sized record its size (7 bits a byte, low bits first) and bytes.
        /// </summary>
        private void WriteRecord(int type, ArraySegment<byte>? payload)
        {
            var header = new List<byte> { (byte)type };
            if (payload != null)
            {
                var size = (uint)payload.Value.Count;
                for (; size > 0x7F; size >>= 7)
                {
                    header.Add((byte)(size & 0x7F | 0x80));
                }

                header.Add((byte)size);
            }

            _output.Write(header.ToArray());
            if (payload != null)
            {
                _output.Write(payload.Value);
            }

            _output.Flush();
        }

        private async Task<int> ReadByteAsync()
        {
            return await _input.ReadAsync(_one, 0, 1) == 0 ? -1 : _one[0];
        }

        private async Task<int> ReadSizeAsync()
        {
            var size = 0;
            for (var shift = 0; shift < 35; shift += 7)
            {
                var b = await ReadByteAsync();
                if (b < 0)
                {
                    throw new EndOfStreamException();
                }

                size |= (b & 0x7F) << shift;
                if ((b & 0x80) == 0)
                {
                    return size;
                }
            }

            throw new InvalidDataException("A net.tcp record size is longer than 5 bytes.");
        }

        private async Task<string> ReadStringAsync()
        {
            var bytes = new byte[await ReadSizeAsync()];
            await _input.ReadExactlyAsync(bytes);
            return Encoding.UTF8.GetString(bytes);
        }
    }

    /// <summary>
    /// The callback channel of a session: implements the callback contract (through DispatchProxy)
    /// by sending each call as a one-way message on the session's connection.
    /// </summary>
    internal class CallbackChannel : DispatchProxy, ICommunicationObject
    {
        private NetTcpSession _session;
        private ContractInfo _contract;

        public CommunicationState State => _session.State;

        public event EventHandler Closing;

        internal static CallbackChannel Create(ContractInfo contract, NetTcpSession session)
        {
            var channel = (CallbackChannel)Create(contract.Type, typeof(CallbackChannel));
            channel._session = session;
            channel._contract = contract;
            return channel;
        }

        internal void OnClosing()
        {
            Closing?.Invoke(this, EventArgs.Empty);
        }

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            _session.Send(_contract.ByMethod[targetMethod].CreateRequest(_session.MessageVersion, args));
            return null;
        }
    }
}
