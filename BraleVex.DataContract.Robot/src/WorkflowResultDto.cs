/*
 * The exit code and the list of named outputs an executor returns when its workflow ends.
 */
using System.Collections.Generic;

namespace BraleVex.DataContract.Robot
{
    /// <summary>
    /// 执行器返回的退出代码及输出
    /// </summary>
    public class WorkflowResultDto
    {
        public int ExitCode { get; set; }

        public List<OutputModel> Outputs { get; set; }
    }
}
