/*
 * Reports Monitor-module lifecycle and exception telemetry. The constructor fixes the module to
 * Module.Monitor and forwards the user, machine and edition data to BaseTelemetry. Each Report
 * method maps to one EventType and hands it to ReportEvent, and ReportException first flattens the
 * exception into string properties. Every method is virtual, so subclasses can change what gets
 * sent.
 */
using Velrirex.Robot.Common.Enums;
using System;
using System.Collections.Generic;

namespace Velrirex.Robot.Common.Telemetry
{
    public abstract class BaseMonitorTelemetry : BaseTelemetry
    {
        protected BaseMonitorTelemetry(string consoleUserId, string consoleUserName, string userMachineCode, Sku? edition) : base(consoleUserId, consoleUserName, userMachineCode, edition, Module.Monitor)
        {

        }

        public virtual void ReportInstall()
        {
            ReportEvent(EventType.Install);
        }

        public virtual void ReportUninstall()
        {
            ReportEvent(EventType.Uninstall);
        }

        public virtual void ReportUpdate()
        {
            ReportEvent(EventType.Update);
        }

        public virtual void ReportStartup()
        {
            ReportEvent(EventType.MonitorStartup);
        }

        public virtual void ReportShutdown()
        {
            ReportEvent(EventType.MonitorShutdown);
        }

        public virtual void ReportException(ExceptionMainType mainType, Exception ex, string? secondaryType = null, Dictionary<string,string>? additionalInfos = null)
        {
            // A null exception sends nothing at all rather than an empty Exception event.
            if (ex == null)
            {
                return;
            }
            // Type comes first. If additionalInfos repeats Type, SecondaryType, Message,
            // StackTrace or one of the inner keys, Dictionary.Add throws.
            var baseProperties = new Dictionary<string, string>()
            {
                { "Type", mainType.ToString()}
            };
            if (!string.IsNullOrWhiteSpace(secondaryType))
            {
                baseProperties.Add("SecondaryType", secondaryType);
            }
            baseProperties.Add("Message", ex.Message);
            baseProperties.Add("StackTrace", ex.StackTrace);

            // Only the first inner exception is recorded; deeper ones are not walked.
            if (ex.InnerException != null)
            {
                baseProperties.Add("InnerMessage", ex.InnerException.Message);
                baseProperties.Add("InnerStackTrace", ex.InnerException.StackTrace);
            }

            if (additionalInfos != null)
            {
                foreach (var item in additionalInfos)
                {
                    baseProperties.Add(item.Key, item.Value); 
                }
            }

            ReportEvent(EventType.Exception, baseProperties);
        }
    }
}
