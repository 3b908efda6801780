/*
 * Paged console data query. PageIndex and PageSize default to zero, and Properties stays null
 * until set.
 */
using System.Collections.Generic;

namespace Velrirex.Robot.Service.Abstractions.Worker.Console.Dto
{
    /// <summary>
    /// 查询Console上的数据，比如：任务计划、仪表盘等
    /// </summary>
    public class QueryConsoleDataRequest
    {
        public int PageIndex { get; set; }

        public int PageSize { get; set; }

        public Dictionary<string, string> Properties { get; set; }
    }
}
