/*
 * Three log severities; FileRowKey.Id embeds the chosen name as text.
 */
using System;

namespace ExecutionService.Abstractions.Enum
{
    public enum LogLevel
    {
        Debug,Info,Error
    }
}
