// Stand-in replacement of CoreWCF (not served by the package registry): only the members that
// Velrirex.Robot.Platform.IPCMigration calls. The operations of a contract, read from its
// [ServiceContract]/[OperationContract] attributes, and their SOAP bodies: document/literal wrapped,
// parameters serialized with DataContractSerializer in the contract namespace.
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml;
using SysMessage = System.ServiceModel.Channels.Message;

namespace CoreWCF.Dispatcher
{
    internal sealed class ContractInfo
    {
        private const string DefaultNamespace = "http://tempuri.org/";

        private static readonly ConcurrentDictionary<Type, ContractInfo> cache = new ConcurrentDictionary<Type, ContractInfo>();

        /// <summary>
        /// The operations' actions are named after the service contract, the callback's as well.
        /// </summary>
        private ContractInfo(Type contract, string contractName)
        {
            Type = contract;
            var callback = contract.GetCustomAttribute<ServiceContractAttribute>()?.CallbackContract;
            Callback = callback == null ? null : new ContractInfo(callback, contractName);
            foreach (var method in contract.GetMethods())
            {
                var operation = method.GetCustomAttribute<OperationContractAttribute>();
                if (operation == null)
                {
                    continue;
                }

                // CoreWCF honours an explicit Action, ReplyAction or Name on
                // OperationContractAttribute. This stub's attribute has only IsOneWay, so every
                // action is derived from the method name.
                var info = new OperationInfo(method, contractName, DefaultNamespace, operation.IsOneWay);
                ByAction[info.Action] = info;
                ByMethod[method] = info;
            }
        }

        public Type Type { get; }

        public ContractInfo Callback { get; }

        public Dictionary<string, OperationInfo> ByAction { get; } = new Dictionary<string, OperationInfo>();

        public Dictionary<MethodInfo, OperationInfo> ByMethod { get; } = new Dictionary<MethodInfo, OperationInfo>();

        public static ContractInfo Get(Type contract)
        {
            // The contract's own type name and the tempuri namespace always form the actions.
            // CoreWCF would take a Name or Namespace set on ServiceContractAttribute, which this
            // stub's attribute cannot carry.
            return cache.GetOrAdd(contract, type => new ContractInfo(type, type.Name));
        }
    }

    internal sealed class OperationInfo
    {
        public OperationInfo(MethodInfo method, string contractName, string ns, bool isOneWay)
        {
            Method = method;
            Namespace = ns;
            IsOneWay = isOneWay;
            var isTask = typeof(Task).IsAssignableFrom(method.ReturnType);
            // A task-returning method is the asynchronous form of the operation without "Async".
            Name = isTask && method.Name.EndsWith("Async", StringComparison.Ordinal) ? method.Name[..^5] : method.Name;
            Action = ns + contractName + "/" + Name;
            ReplyAction = Action + "Response";
            Parameters = method.GetParameters().Select(p => new DataContractSerializer(p.ParameterType, p.Name, ns)).ToArray();
            ParameterNames = method.GetParameters().Select(p => p.Name).ToArray();
            ResultType = isTask ? (method.ReturnType.IsGenericType ? method.ReturnType.GetGenericArguments()[0] : null)
                : (method.ReturnType == typeof(void) ? null : method.ReturnType);
            Result = ResultType == null ? null : new DataContractSerializer(ResultType, Name + "Result", ns);
        }

        public MethodInfo Method { get; }

        public string Name { get; }

        public string Namespace { get; }

        public string Action { get; }

        public string ReplyAction { get; }

        public bool IsOneWay { get; }

        public DataContractSerializer[] Parameters { get; }

        public string[] ParameterNames { get; }

        public Type ResultType { get; }

        public DataContractSerializer Result { get; }

        /// <summary>
        /// Reads the parameters from the wrapper element; a part that is not sent keeps its default.
        /// </summary>
        public object[] ReadArguments(SysMessage message)
        {
            var args = new object[Parameters.Length];
            using var reader = message.GetReaderAtBodyContents();
            if (reader.IsEmptyElement)
            {
                return args;
            }

            reader.ReadStartElement(Name, Namespace);
            while (reader.MoveToContent() == XmlNodeType.Element)
            {
                var i = Array.IndexOf(ParameterNames, reader.LocalName);
                if (i < 0)
                {
                    reader.Skip();
                    continue;
                }

                args[i] = Parameters[i].ReadObject(reader, false);
            }

            return args;
        }

        /// <summary>
        /// Runs the operation on the instance, awaiting a returned task, and gives its result.
        /// </summary>
        public async Task<object> InvokeAsync(object instance, object[] args)
        {
            object result;
            try
            {
                result = Method.Invoke(instance, args);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                throw e.InnerException;
            }

            if (result is Task task)
            {
                await task;
                result = ResultType == null ? null : Method.ReturnType.GetProperty("Result").GetValue(task);
            }

            return result;
        }

        public SysMessage CreateRequest(System.ServiceModel.Channels.MessageVersion version, object[] args)
        {
            return SysMessage.CreateMessage(version, Action, new WrappedBody(Name, Namespace, Parameters, args));
        }

        public SysMessage CreateReply(System.ServiceModel.Channels.MessageVersion version, object result)
        {
            return SysMessage.CreateMessage(version, ReplyAction, new WrappedBody(Name + "Response", Namespace,
                Result == null ? Array.Empty<DataContractSerializer>() : new[] { Result }, new[] { result }));
        }

        /// <summary>
        /// The fault the error handlers give for an exception; else the fault of a FaultException,
        /// else a fault that tells of an internal error only.
        /// </summary>
        public static SysMessage CreateFault(System.ServiceModel.Channels.MessageVersion version, Exception error,
            IEnumerable<IErrorHandler> errorHandlers)
        {
            Channels.Message fault = null;
            foreach (var handler in errorHandlers)
            {
                // Each handler's HandleError runs right after its ProvideFault, and the return
                // value is ignored. In CoreWCF all ProvideFault calls come first, and HandleError
                // stops at the first handler that returns true.
                handler.ProvideFault(error, new Channels.MessageVersion(version), ref fault);
                handler.HandleError(error);
            }

            if (fault != null)
            {
                return fault.Inner;
            }

            var exception = error as System.ServiceModel.FaultException
                ?? new System.ServiceModel.FaultException("The server was unable to process the request due to an internal error.");
            return Channels.Message.CreateMessage(new Channels.MessageVersion(version), exception.CreateMessageFault(), exception.Action).Inner;
        }

        private sealed class WrappedBody : System.ServiceModel.Channels.BodyWriter
        {
            private readonly string _name;
            private readonly string _ns;
            private readonly DataContractSerializer[] _parts;
            private readonly object[] _values;

            public WrappedBody(string name, string ns, DataContractSerializer[] parts, object[] values) : base(true)
            {
                _name = name;
                _ns = ns;
                _parts = parts;
                _values = values;
            }

            protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
            {
                writer.WriteStartElement(_name, _ns);
                for (var i = 0; i < _parts.Length; i++)
                {
                    _parts[i].WriteObject(writer, _values[i]);
                }

                writer.WriteEndElement();
            }
        }
    }
}
