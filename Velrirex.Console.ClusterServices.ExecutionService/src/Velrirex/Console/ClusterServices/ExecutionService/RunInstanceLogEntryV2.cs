/*
 * Audited log line of a run instance, given a new Guid on construction; FormattedId exposes that
 * Guid as 32 hex digits without hyphens.
 */
using Velrirex.Console.Framework.DTO;
using Velrirex.Console.Framework.Entities;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velrirex.Console.ClusterServices.ExecutionService
{

    public class RunInstanceLogEntryV2: AuditingEntity<Guid>, IConcurrentDtoControl
    {
        public RunInstanceLogEntryV2() => Id = Guid.NewGuid();
        [NotMapped]
        public bool JustForOutline{get;set;}
        [NotMapped]
        public string FormattedId
        {
           get => Id.ToString("N");
            // The empty setter discards the value, so assigning FormattedId never changes Id.
            set
            {
            }
        }
        public Guid RunInstanceId { get; set; }
        public string ActivityRefId { get; set; }
        public string NodeId { get; set; }
        public string Message { get; set; }
        public Guid RobotId { get; set; }
        public string FileName { get; set; }

        /// <summary>
        /// LogLevel and LogType are plain strings, not the enums of the same names.
        /// </summary>
        public string LogLevel{ get; set; }
        public string LogType{ get; set; }
        public bool IsGlobalizableLog {get;set;}
    }
}
