/*
 * Holds a single Url string for a run instance log file.
 */
using System;

namespace Velrirex.Console.ClusterServices.ExecutionService.Abstractions.Entity
{
    public class RunInstanceLogFile
    {
         public string Url { get; set; }
    }
}
