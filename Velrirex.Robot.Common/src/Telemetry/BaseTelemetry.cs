/*
 * Base for telemetry reporters. It captures the console user, machine code, edition and module
 * once, when it is constructed. The protected ReportEvent(EventType, ...) adds those five values
 * to the event's properties and prefixes the event name with "Robot_". It then passes the result
 * to the abstract string overload, which each subclass implements to send the event.
 */
using Velrirex.Robot.Common.Enums;
using System.Collections.Generic;

namespace Velrirex.Robot.Common.Telemetry
{
    public abstract class BaseTelemetry
    {
        private const string KeyPrefix = "Robot_";
        readonly string _userId;
        readonly string _consoleUserName;
        readonly string _clientUserId;
        readonly Module _module;
        readonly Sku? _edition;

        protected abstract void ReportEvent(string eventName, Dictionary<string, string> infos);
        protected BaseTelemetry(string consoleUserId, string consoleUserName, string userMachineCode, Sku? edition, Module module)
        {
            this._userId = consoleUserId;
            this._consoleUserName = consoleUserName;
            this._clientUserId = userMachineCode;
            this._module = module;
            this._edition = edition;
        }

        protected void ReportEvent(EventType key, Dictionary<string, string> infos = null)
        {
            // A null argument gets a fresh dictionary. A caller-supplied dictionary is filled in
            // place, so the caller sees the added keys afterwards.
            if (infos == null) { infos = new Dictionary<string, string>(); }

            // Dictionary.Add throws ArgumentException if the caller's dictionary already has any
            // of these five keys, which also means reusing one dictionary for a second report
            // fails.
            infos.Add("Module", this._module.ToString());
            infos.Add("UserId", this._userId);
            infos.Add("ConsoleUserName", this._consoleUserName);
            infos.Add("ClientUserId", this._clientUserId);
            infos.Add("Edition", this._edition?.ToString());
            // For example, an EventType member named Start is sent as "Robot_Start". A null
            // edition is added as a null value under "Edition".
            this.ReportEvent($"{KeyPrefix}{key}", infos);
        }
    }
}
