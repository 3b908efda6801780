/*
 * Stores the robot's console connection settings. As in the activation model, the SID is kept
 * Base64-encoded in Id and the enums are written to JSON as names.
 */
using System;
using Velrirex.Robot.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Velrirex.Robot.Service.Abstractions.Model
{
    public class ConsoleConfigModel
    {
        /// <summary>
        /// There is no null check here, so Id must hold valid Base64 before Sid is read.
        /// </summary>
        [JsonIgnore]
        public string Sid => System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(Id));

        public string Id { get; set; }

        public string ConnectionString { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public ConsoleVersion Version { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public Sku Sku { get; set; }

        public string RobotName { get; set; }
        
        public string ApiUrl { get; set; }
        
        public string AuthenticationUrl { get; set; }

        public void SetSid(string sid)
        {
            Id = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(sid));
        }

        public ConsoleConfigModel()
        {

        }

        /// <summary>
        /// Takes the already-encoded Id from the request. ApiUrl and AuthenticationUrl are left
        /// null.
        /// </summary>
        public ConsoleConfigModel(ActivateRequestModel model, string robotName)
        {
            Id = model.Id;
            Sku = model.Sku;
            ConnectionString = model.ConnectionString;
            Version = model.ConsoleVersion;
            RobotName = robotName;
        }
    }
}
