/*
 * Describes the console user and robot behind a job execution, and converts that data to and from
 * JSON text.
 */
using System;
using System.Collections.Generic;
using Velrirex.Robot.Service.Abstractions.Entity;
using Newtonsoft.Json;

namespace Velrirex.Robot.Service.Abstractions.Model
{
    public class ConsoleExecutionInfo
    {
        public ConsoleExecutionInfo()
        {
            
        }

        public ConsoleExecutionInfo(ConsoleUser user)
        {
            // A null user leaves every user field null.
            if (user == null)
            {
                return;
            }
            UserId = user.Id;
            UserName = user.UserName;
            UserEmail = user.Email;
            UserPhoneNumber = user.PhoneNumber;
        }
        [Obsolete]
        public string UserId { get; set; }
        public string UserName { get; set; }

        public string UserEmail { get; set; }

        public string RobotId { get; set; }

        public string RobotName { get; set; }

        public string UserPhoneNumber { get; set; }

        /// <summary>
        /// Produces the same JSON shape that TryFromJson reads back.
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Any failure, including malformed or null input, is swallowed and returned as null, so
        /// callers must check the result.
        /// </summary>
        public static ConsoleExecutionInfo TryFromJson(string json)
        {
            try
            {
                return JsonConvert.DeserializeObject<ConsoleExecutionInfo>(json);
            }
            catch
            {
                return null;
            }
        }

        public Dictionary<string,string> Properties { get; set; } = new Dictionary<string, string>();
    }
}
