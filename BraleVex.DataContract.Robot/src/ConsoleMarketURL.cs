/*
 * One console market URL entry, keyed by a Guid, with a name, type and address.
 */
using System;
using System.Collections.Generic;

namespace BraleVex.DataContract.Robot
{
    /// <summary>
    /// 市场URL
    /// </summary>
    public class ConsoleMarketURL
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Type { get; set; }

        public string Url { get; set; }

        /// <summary>
        /// A free-form string map of further settings for the entry.
        /// </summary>
        public Dictionary<string, string> Extensions { get; set; }
    }
}
