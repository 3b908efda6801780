/*
 * Turns API argument lists into a name-to-text dictionary or into Argument entities, and writes
 * every non-string value as JSON text.
 */
using Velrirex.Robot.Service.Abstractions.Entity;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace Velrirex.Robot.Service.Abstractions.Controller.Api.Dto;

public static class ArgumentItemExtension
{
    /// <summary>
    /// A null list gives null, and a duplicate or null Name makes ToDictionary throw. For example,
    /// the value 5 becomes "5".
    /// </summary>
    public static Dictionary<string, string> ToArgDictionary(this List<ArgumentItem> arguments)
    {
        if (arguments == null)
            return null;
        return arguments.ToDictionary(p => p.Name,
                p => p.Value is string v ? v : JsonConvert.SerializeObject(p.Value));
    }

    /// <summary>
    /// A null or empty list gives null. The Select is lazy, so the items are converted only when
    /// the result is enumerated.
    /// </summary>
    public static IEnumerable<Argument> ToArgument(this List<ArgumentItem> arguments)
    {
        if (arguments == null || !arguments.Any())
            return null;

        return arguments.Select(c => new Argument
        {
            Type = c.Type,
            Name = c.Name,
            Value = c.Value is string ? c.Value.ToString() : JsonConvert.SerializeObject(c.Value)
        });
    }
}
