/*
 * Describes one console marketplace entry: its GUID id, name, type, URL and a free-form string map
 * of extensions.
 */
using System;
using System.Collections.Generic;

namespace Velrirex.Robot.Service.Abstractions.Model
{
    public class ConsoleMarketModel
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Type { get; set; }

        public string Url { get; set; }

        public Dictionary<string, string> Extensions { get; set; }
    }
}
