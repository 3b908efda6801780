/*
 * Describes one part of a multi-part upload as a byte range starting at StartPos for Length bytes,
 * with its part number and a finished flag.
 */
using System.Collections.Generic;

namespace Velrirex.Robot.ConsoleAPI.V4.Dto;

internal class MultiPartProgress
{
    public long StartPos { get; set; }
    public long Length { get; set; }
    public int PartNumber { get; set; }
    public bool IsFinished { get; set; }
    /// <summary>
    /// Both header dictionaries start empty, so entries can be added without a null check.
    /// </summary>
    public Dictionary<string, string> HeaderValues { get; set; } = new();
    public Dictionary<string, string> ContentHeaderValues { get; set; } = new();
}
