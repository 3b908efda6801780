// Stand-in replacement of CoreWCF (not served by the package registry): only the members that
// Velrirex.Robot.Platform.IPCMigration calls. Bindings and messages; a message is one of the
// System.ServiceModel client library, so the served encoders can write it.
using System.Collections.ObjectModel;

namespace CoreWCF.Channels
{
    public abstract class Binding
    {
        public TimeSpan CloseTimeout { get; set; } = TimeSpan.FromMinutes(1);

        public TimeSpan OpenTimeout { get; set; } = TimeSpan.FromMinutes(1);
    }

    public class BindingParameterCollection : Collection<object>
    {
    }

    public sealed class MessageVersion
    {
        public MessageVersion(System.ServiceModel.Channels.MessageVersion version)
        {
            Version = version;
        }

        public System.ServiceModel.Channels.MessageVersion Version { get; }
    }

    public sealed class Message
    {
        private Message(System.ServiceModel.Channels.Message inner)
        {
            Inner = inner;
        }

        public System.ServiceModel.Channels.Message Inner { get; }

        public static Message CreateMessage(MessageVersion version, System.ServiceModel.Channels.MessageFault fault, string action)
        {
            // A fault without its own action takes the WS-Addressing 1.0 fault action.
            return new Message(System.ServiceModel.Channels.Message.CreateMessage(version.Version, fault.Code,
                fault.Reason.GetMatchingTranslation().Text, action ?? "http://www.w3.org/2005/08/addressing/soap/fault"));
        }
    }
}
