using System.Collections.Generic;

namespace Velrirex.Robot.Service.Worker.Service.Job.PackageRunner
{
    /// <summary>
    /// The arguments handed to the executor: on its command line, or, when they are too large for
    /// it, in the large-arguments file.
    /// </summary>
    internal class RunnerArgumentModel
    {
        public Dictionary<string, object> Arguments { get; set; }

        public string LargeArgumentsFile { get; set; }
    }
}
