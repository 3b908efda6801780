/*
 * Two log kinds; FileRowKey.Id joins the chosen name with a LogLevel.
 */
using System;

namespace ExecutionService.Abstractions.Enum
{
    public enum LogType
    {
        System,LogActivity
    }
}
