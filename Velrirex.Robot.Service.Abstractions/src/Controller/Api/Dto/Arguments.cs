/*
 * Holds the input and output argument lists of a run as ArgumentItem entries.
 */
using System.Collections.Generic;

namespace Velrirex.Robot.Service.Abstractions.Controller.Api.Dto
{
    public sealed class Arguments
    {
        public List<ArgumentItem> Input { get; set; }
        public List<ArgumentItem> Output { get; set; }
    }

    public sealed class ArgumentItem
    {
        public string Name { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// Can be any object. ArgumentItemExtension keeps strings and writes other values as JSON.
        /// </summary>
        public object Value { get; set; }
        public Service.Dto.Direction Direction { get; set; }
        public string Default { get; set; }
    }
}
