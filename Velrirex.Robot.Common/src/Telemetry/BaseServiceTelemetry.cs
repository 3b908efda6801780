/*
 * Builds string-keyed property dictionaries for service-side telemetry (exceptions, console
 * binding, activation, job completion and task scheduler creation) and passes each to the
 * inherited ReportEvent with a matching EventType. The constructor forwards the user, machine and
 * edition details to the base class with the module fixed to Service. Each report call builds a
 * fresh dictionary, so nothing is shared between reports, and every Report method is virtual, so
 * subclasses can override it.
 */
using Velrirex.Robot.Common.Telemetry;
using System;
using System.Collections.Generic;
using Velrirex.Robot.Common.Enums;

namespace Velrirex.Robot.Common.Telemetry
{

    public abstract class BaseServiceTelemetry : BaseTelemetry
    {

        #region Exception
        public virtual void ReportException(ExceptionMainType mainType, Exception ex, string secondaryType = null, Dictionary<string, string> additionalInfos = null)
        {
            // A null exception reports nothing.
            if (ex == null) { return; }

            Dictionary<string, string> properties = new Dictionary<string, string>()
            {
                { "Type", mainType.ToString() }
            };
            // A null, empty or whitespace-only secondaryType leaves the key out rather than
            // sending a blank value.
            if (!string.IsNullOrWhiteSpace(secondaryType)) properties.Add("SecondaryType", secondaryType);

            properties.Add("Message", ex.Message);
            // StackTrace is null for an exception that was never thrown; the dictionary accepts
            // that null as the value.
            properties.Add("StackTrace", ex.StackTrace);

            // Only the first inner exception is recorded, so messages nested deeper than one level
            // are dropped.
            if (ex.InnerException != null)
            {
                properties.Add("InnerMessage", ex.InnerException.Message);
                properties.Add("InnerStackTrace", ex.InnerException.StackTrace);
            }
            if (additionalInfos != null)
            {
                foreach (var k in additionalInfos)
                {
                    // Add throws on a duplicate key, including Type, Message, StackTrace and the
                    // inner-exception keys.
                    properties.Add(k.Key, k.Value);
                }
            }

            this.ReportEvent(EventType.Exception, properties);
        }
        #endregion

        #region Console Connect 
        public virtual void ReportConsoleBind(string apiUrl, bool isActivate)
        {
            Dictionary<string, string> properties = new Dictionary<string, string>
            {
                { "ApiUrl", apiUrl }
            };
            // The flag is sent only when not activating; its absence means a normal activation
            // bind.
            if (!isActivate)
            {
                // bool.ToString() yields the text "True" here, and that is the only value this key
                // ever takes.
                properties.Add("BindWithLocalLicense", true.ToString());
            }

            this.ReportEvent(EventType.BindToConsole, properties);
        }

        public virtual void ReportActivate(ActivateType activateType)
        {
            Dictionary<string, string> properties = new Dictionary<string, string>
            {
                { "Type", activateType.ToString() }
            };
            this.ReportEvent(EventType.Activate, properties);
        }
        #endregion

        #region Job Execute
        public virtual void ReportJobFinishEvent(ActivateType? activateType, string jobStartTime, string jobRunTime, string jobType, string jobStatus, JobTriggeredType triggeredBy, bool hasVideoRecord, bool hasScreenshotRecord, bool? isRunAsAdmin, bool isSetTimeout, int? errorCode, string packageId, string packageVersion, string packageSource, string errorMessage)
        {
            // Unlike IsRunAsAdmin and ErrorCode below, ActivateType is always present as a key: a
            // missing activateType gives a null value rather than no entry. The string arguments
            // are stored as given, so a null argument becomes a null value.
            Dictionary<string, string> properties = new Dictionary<string, string>
            {
                { "ActivateType",activateType.HasValue? activateType.ToString(): null },
                { "JobStartTime",jobStartTime },
                { "JobRunTime",jobRunTime },
                { "JobType",jobType },
                { "JobStatus",jobStatus },
                { "TriggeredType",triggeredBy.ToString()},
                { "IsRecordVideo",hasVideoRecord.ToString()},
                { "IsRecordScreenshot",hasScreenshotRecord.ToString()},
                { "IsSetTimeout",isSetTimeout.ToString()},
                { "PackageId",packageId },
                { "PackageVersion",packageVersion },
                { "PackageSource",packageSource },
                { "ErrorMessage",errorMessage },
            };
            // Nullable values are added only when they are present, so a missing key means the
            // value was unknown.
            if (isRunAsAdmin != null)
            {
                // Calling ToString on a bool? that has a value gives "True" or "False", the same
                // text as the plain bool flags above.
                properties.Add("IsRunAsAdmin", isRunAsAdmin.ToString());
            }
            if (errorCode != null)
            {
                properties.Add("ErrorCode", errorCode.Value.ToString());
            }
            this.ReportEvent(EventType.RunJobEvent, properties);
        }
        #endregion

        #region Common
        public virtual void ReportNewTaskScheduler()
        {
            // The event carries no properties of its own, so only its EventType sets it apart.
            Dictionary<string, string> properties = new Dictionary<string, string>
            {
            };
            this.ReportEvent(EventType.CreateTaskScheduler, properties);
        }
        #endregion

        /// <summary>
        /// The constructor is protected and always passes Module.Service, so every subclass reports
        /// as the service module.
        /// </summary>
        protected BaseServiceTelemetry(string consoleUserId, string consoleUserName, string userMachineCode, Sku? edition) : base(consoleUserId, consoleUserName, userMachineCode, edition, Module.Service)
        {
        }
    }

}
