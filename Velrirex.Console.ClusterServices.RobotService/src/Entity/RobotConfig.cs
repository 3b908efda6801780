/*
 * Stores one robot's client settings, keyed by RobotId: log and video cleanup, startup, screen and
 * unlock behavior, with defaults for the retention values. It also records who last changed the
 * settings. The two SetUpdateBy overloads take that editor either from a User or from a sync
 * request, and GenerateConfigId stamps a fresh identifier on the settings.
 */
using Velrirex.Console.DataAbstractions;
using Velrirex.Console.ClusterServices.RobotService.DTO.Request;
using System;
using System.ComponentModel.DataAnnotations;

namespace Velrirex.Console.ClusterServices.RobotService.Entity
{
    public class RobotConfig
    {
        public Guid Id { get; set; }
        public Guid RobotId { get; set; }
        public bool EnableLogCleaning { get; set; }
        /// <summary>
        /// The defaults of 3, 3 and 10 on the retention fields apply only to newly constructed
        /// instances. Any value assigned afterwards replaces them.
        /// </summary>
        public int LogRetainDays { get; set; } = 3;
        public bool EnableVideoCleaningByDays { get; set; } = false;
        public bool EnableVideoCleaningBySize { get; set; } = false;
        public int VideoRetainDays { get; set; } = 3;
        public int VideoRetainSize { get; set; } = 10;
        public bool RunOnStartup { get; set; }
        public bool MinimizeWhenExecuting { get; set; }
        public bool? EnableErrorLogScreenshot { get; set; }
        public bool? EnablePipShareClipboard { get; set; }
        public bool EnableProgressNotice { get; set; }
        public bool RdpSessionHold { get; set; }
        [StringLength(255)]
        public string PrimaryScreenResolution { get; set; }
        public bool UnlockScreenWhenExecuting { get; set; }
        [StringLength(255)]
        public string UnlockUserName { get; set; }
        [StringLength(255)]
        public string UnlockPassword { get; set; }
        public DateTimeOffset LastModifiedAt { get; set; }
        public Guid LastModifiedBy { get; set; }
        [StringLength(255)]
        public string LastModifiedByName { get; set; }
        [StringLength(255)]
        public string ConfigId { get; set; }

        /// <summary>
        /// A null user leaves the previous editor in place. LastModifiedAt is not touched here, so
        /// callers must set it themselves.
        /// </summary>
        public void SetUpdateBy(User operatorUser)
        {
            if (operatorUser != null)
            {
                LastModifiedBy = operatorUser.Id;
                LastModifiedByName = operatorUser.FullName;
            }
        }

        /// <summary>
        /// Copies the editor only when the request carries an id. The name is copied along with it
        /// even when null, so an id without a name clears LastModifiedByName.
        /// </summary>
        public void SetUpdateBy(SyncConfigurationRequestDTO req)
        {
            if (req != null)
            {
                if (req.LastModifiedBy != null)
                {
                    LastModifiedBy = req.LastModifiedBy.Value;
                    LastModifiedByName = req.LastModifiedByName;
                }
                
            }
        }

        /// <summary>
        /// Each call replaces ConfigId with a new random GUID string, so two saves of identical
        /// settings still get different ids.
        /// </summary>
        public void GenerateConfigId()
        {
            ConfigId = Guid.NewGuid().ToString();
        }
    }
}
