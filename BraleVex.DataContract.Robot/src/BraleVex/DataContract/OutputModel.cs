/*
 * The name, value and type name of one workflow output, all held as strings.
 */
namespace BraleVex.DataContract
{
    /// <summary>
    /// 流程的一个输出参数
    /// </summary>
    public class OutputModel
    {
        public string Name { get; set; }

        public string Value { get; set; }

        public string Type { get; set; }
    }
}
