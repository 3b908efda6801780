/*
 * Extends the activation data with the connection string, the console version and a free-form
 * property map for an activation request.
 */
using System.Collections.Generic;
using Velrirex.Robot.Common;
using Velrirex.Robot.Common.Enums;

namespace Velrirex.Robot.Service.Abstractions.Model
{
    public class ActivateRequestModel : ActivateModel
    {
        /// <summary>
        /// Blank sids are handled by the base constructor, which leaves Id null.
        /// </summary>
        public ActivateRequestModel(string sid, string license, string connectionString, ConsoleVersion consoleVersion, ActivateType type, Sku sku) : base(sid, license, type, sku)
        {
            ConnectionString = connectionString;
            ConsoleVersion = consoleVersion;
        }

        /// <summary>
        /// Console version, activation type and sku are left unset.
        /// </summary>
        public ActivateRequestModel(string sid, string license, string connectionString) : this(sid, license, connectionString, default, default, default)
        {
        }

        public string ConnectionString { get; set; }

        public ConsoleVersion ConsoleVersion { get; set; }

        /// <summary>
        /// Neither constructor sets this, so it stays null unless assigned.
        /// </summary>
        public Dictionary<string, string> Properties { get; set; }
    }
}
