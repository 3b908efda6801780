using System;

namespace BraleVex.DataContract.Robot
{
    /// <summary>
    /// Sealed, serializable argument passed to an entry workflow as strings for its name, type and
    /// value.
    /// </summary>
    [Serializable]
    public sealed class ArgumentItem
    {
        /// <summary>
        /// Type和Value通过Serializer序列化后以Base64字符串保存在ResultArguments列表中
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// 值
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// 参数配置里的默认值（用于监视器输入参数，工程包和dgs参数返回）
        /// </summary>
        public string DefaultValue { get; set; }

        /// <summary>
        /// (用于监视器输入参数,工程包和dgs参数返回)
        /// </summary>
        public bool IgnoreValueSupportCheck { get; set; }
    }
}
