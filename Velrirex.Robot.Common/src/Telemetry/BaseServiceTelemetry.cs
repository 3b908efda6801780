using Velrirex.Robot.Common.Telemetry;
using System;
using System.Collections.Generic;
using Velrirex.Robot.Common.Enums;

namespace Velrirex.Robot.Common.Telemetry
{

    public abstract class BaseServiceTelemetry : BaseTelemetry
    {

        #region Exception
        public virtual void ReportException(ExceptionMainType mainType, Exception ex, string secondaryType = null, Dictionary<string, string> addtionalInfos = null)
        {
            // A null exception reports nothing.
            if (ex == null) { return; }

            Dictionary<string, string> kWs = new Dictionary<string, string>()
            {
                { "Type", mainType.ToString() }
            };
            if (!string.IsNullOrWhiteSpace(secondaryType)) kWs.Add("SecondaryType", secondaryType);

            kWs.Add("Message", ex.Message);
            kWs.Add("StackTrace", ex.StackTrace);

            if (ex.InnerException != null)
            {
                kWs.Add("InnerMessage", ex.InnerException.Message);
                kWs.Add("InnerStackTrace", ex.InnerException.StackTrace);
            }
            if (addtionalInfos != null)
            {
                foreach (var k in addtionalInfos)
                {
                    // Add throws on a duplicate key, including Type, Message, StackTrace and the
                    // inner-exception keys.
                    kWs.Add(k.Key, k.Value);
                }
            }

            this.ReportEvent(EventType.Exception, kWs);
        }
        #endregion

        #region Console Connect 
        public virtual void ReportConsoleBind(string apiUrl, bool isActivate)
        {
            Dictionary<string, string> kWs = new Dictionary<string, string>
            {
                { "ApiUrl", apiUrl }
            };
            // The flag is sent only when not activating; its absence means a normal activation
            // bind.
            if (!isActivate)
            {
                kWs.Add("BindWithLocalLicense", true.ToString());
            }

            this.ReportEvent(EventType.BindToConsole, kWs);
        }

        public virtual void ReportActivate(ActivateType activateType)
        {
            Dictionary<string, string> kWs = new Dictionary<string, string>
            {
                { "Type", activateType.ToString() }
            };
            this.ReportEvent(EventType.Activate, kWs);
        }
        #endregion

        #region Job Execute
        public virtual void ReportJobFinishEvent(ActivateType? activateType, string jobStartTime, string jobRunTime, string jobType, string jobStatus, JobTriggeredType triggeredBy, bool hasVideoRecord, bool hasScreenshotRecord, bool? isRunAsAdmin, bool isSetTimeout, int? errorCode, string packageId, string packageVersion, string packageSource, string errorMessage)
        {
            Dictionary<string, string> kWs = new Dictionary<string, string>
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
                kWs.Add("IsRunAsAdmin", isRunAsAdmin.ToString());
            }
            if (errorCode != null)
            {
                kWs.Add("ErrorCode", errorCode.Value.ToString());
            }
            this.ReportEvent(EventType.RunJobEvent, kWs);
        }
        #endregion

        #region Common
        public virtual void ReportNewTaskScheduler()
        {
            Dictionary<string, string> kWs = new Dictionary<string, string>
            {
            };
            this.ReportEvent(EventType.CreateTaskScheduler, kWs);
        }
        #endregion

        protected BaseServiceTelemetry(string consoleUserId, string consoleUserName, string userMachineCode, Sku? edition) : base(consoleUserId, consoleUserName, userMachineCode, edition, Module.Service)
        {
        }
    }

}
