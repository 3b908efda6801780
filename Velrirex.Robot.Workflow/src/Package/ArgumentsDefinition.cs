/*
 * Turns arguments.json text into a list of ArgumentsItem entries, using a different JSON shape for
 * each package type. ArgumentsDefinition.FromJson dispatches on the package type.
 * DgsArgumentsDefinition deserializes an object with an Arguments array, while
 * ClickniumArgumentsDefinition reads a bare array and maps each entry into an input argument. Both
 * keep the raw JSON text alongside the parsed list and can load it from a package entry or from a
 * project folder on disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Velrirex.Robot.Workflow.Package;
using Velrirex.Robot.Common.Enums;
using System.Net.Http;
using Newtonsoft.Json;

namespace Velrirex.Robot.Workflow.Package
{
    public class ArgumentsDefinition
    {
        /// <summary>
        /// Package types other than the two handled ones return null, as does blank JSON.
        /// </summary>
        public static List<ArgumentsItem> FromJson(Common.Enums.PackageType type, string jsonContent)
        {
            switch (type)
            {
                case Common.Enums.PackageType.VelrirexDgs:
                    return DgsArgumentsDefinition.FromJson(jsonContent)?.Arguments;
                case Common.Enums.PackageType.Clicknium:
                    return ClickniumArgumentsDefinition.FromJson(jsonContent)?.Arguments;
            }

            return null;
        }
    }
    public class DgsArgumentsDefinition
    {
        public List<ArgumentsItem> Arguments { get; set; }

        /// <summary>
        /// Raw text the definition was parsed from; it is set only by FromJson.
        /// </summary>
        public string Origin { get; private set; }

        public DgsArgumentsDefinition()
        {
            Initialize();
        }

        private void Initialize()
        {
            Arguments = new List<ArgumentsItem>();
        }

        /// <summary>
        /// Reads arguments.json from the package root; a null package or a missing entry gives null
        /// text and so a null result.
        /// </summary>
        public static DgsArgumentsDefinition GetFromDgs(DgsModel dgs)
        {
            return FromJson(dgs?.GetFileContentText("arguments.json"));
        }

        /// <summary>
        /// filePath is a project folder; the result is null when that folder has no arguments.json.
        /// </summary>
        public static DgsArgumentsDefinition GetFromProject(string filePath)
        {
            var targetFile = Path.Combine(filePath, "arguments.json");
            if (!File.Exists(targetFile)) return null;
            return FromJson(File.ReadAllText(targetFile));
        }


        /// <summary>
        /// Blank or whitespace-only text yields null rather than an empty definition; otherwise
        /// Newtonsoft fills the properties from the JSON object.
        /// </summary>
        internal static DgsArgumentsDefinition FromJson(string jsonContent)
        {
            if (string.IsNullOrWhiteSpace(jsonContent)) return null;
            var def = Newtonsoft.Json.JsonConvert.DeserializeObject<DgsArgumentsDefinition>(jsonContent);
            def.Origin = jsonContent;
            return def;

        }
    }

    public class ClickniumArgumentsDefinition
    {
        public List<ArgumentsItem> Arguments { get; set; }
        /// <summary>
        /// Entries exactly as read from the JSON, including Alias, which the mapped Arguments do
        /// not carry.
        /// </summary>
        public List<OriginArgumentDefinition> OriginArguments { get; set; }
        /// <summary>
        /// Set only when the JSON array has at least one entry.
        /// </summary>
        public string OriginText { get; private set; }
        public ClickniumArgumentsDefinition()
        {
            Initialize();
        }
        private void Initialize()
        {
            Arguments = new List<ArgumentsItem>();
        }
        public static ClickniumArgumentsDefinition GetFromPackage(ClickniumPackageModel pkg)
        {
            return FromJson(pkg?.GetFileContentText("arguments.json"));
        }
        public static ClickniumArgumentsDefinition GetFromProject(string filePath)
        {
            var targetFile = Path.Combine(filePath, "arguments.json");
            if (!File.Exists(targetFile)) return null;
            return FromJson(File.ReadAllText(targetFile));
        }
        internal static ClickniumArgumentsDefinition FromJson(string jsonContent)
        {
            if (string.IsNullOrWhiteSpace(jsonContent)) return null;
            var def = new ClickniumArgumentsDefinition();
            var originArguments = Newtonsoft.Json.JsonConvert.DeserializeObject<List<OriginArgumentDefinition>>(jsonContent);
            // An empty array or a literal null still returns a definition, with an empty Arguments
            // list and with OriginArguments and OriginText left null.
            if (originArguments == null || !originArguments.Any()) return def;
            def.OriginArguments = originArguments;
            foreach (var ar in originArguments)
            {
                // Each entry becomes an input argument: Dest becomes the name, and Default fills
                // both Default and DefaultValue. Example: an entry with Dest url, Default x and
                // Type str gives Name url, Default and DefaultValue x, and Direction In.
                def.Arguments
                    .Add(new ArgumentsItem()
                    {
                        Default = ar.Default,
                        DefaultValue = ar.Default,
                        Type = ar.Type,
                        Name = ar.Dest,
                        Direction = Direction.In,
                        IgnoreValueSupportCheck = true
                    });
            }

            def.OriginText = jsonContent;
            return def;
        }
        /// <summary>
        /// Shape of one element of the arguments.json array.
        /// </summary>
        public class OriginArgumentDefinition
        {
            public string Alias { get; set; }
            public string Dest { get; set; }
            public string Default { get; set; }
            public string Type { get; set; }
        }
    }
    /// <summary>
    /// One package argument as callers consume it; IgnoreValueSupportCheck defaults to false and is
    /// set to true for every entry mapped from the bare-array form.
    /// </summary>
    public class ArgumentsItem
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public Direction Direction { get; set; }
        public string Default { get; set; }//模板默认值
        public string DefaultValue { get; set; }
        public bool IgnoreValueSupportCheck { get; set; } = false;
    }
}
