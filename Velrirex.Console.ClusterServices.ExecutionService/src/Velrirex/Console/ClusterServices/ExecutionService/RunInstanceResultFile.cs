/*
 * Holds a single Url string for a run instance result file.
 */
using System;

namespace Velrirex.Console.ClusterServices.ExecutionService
{
    public class RunInstanceResultFile
    {
        public string Url { get; set; }
    }
}
