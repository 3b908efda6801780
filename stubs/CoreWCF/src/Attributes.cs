// Stand-in replacement of CoreWCF (not served by the package registry): only the members that
// Velrirex.Robot.Platform.IPCMigration calls. The contract and behaviour attributes and their enums.
namespace CoreWCF
{
    public enum SessionMode
    {
        Allowed,
        Required,
        NotAllowed
    }

    public enum InstanceContextMode
    {
        PerSession,
        PerCall,
        Single
    }

    public enum ConcurrencyMode
    {
        Single,
        Reentrant,
        Multiple
    }

    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Class, Inherited = false)]
    public sealed class ServiceContractAttribute : Attribute
    {
        public SessionMode SessionMode { get; set; }

        public Type CallbackContract { get; set; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class OperationContractAttribute : Attribute
    {
        public bool IsOneWay { get; set; }
    }

    /// <summary>
    /// In CoreWCF this attribute is itself an IServiceBehavior; this stub is a plain attribute, so
    /// its modes are only data.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceBehaviorAttribute : Attribute
    {
        public InstanceContextMode InstanceContextMode { get; set; } = InstanceContextMode.PerSession;

        public ConcurrencyMode ConcurrencyMode { get; set; } = ConcurrencyMode.Single;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CallbackBehaviorAttribute : Attribute
    {
        public bool UseSynchronizationContext { get; set; } = true;
    }
}
