/*
 * Describes one named argument passed to a job: its value, type and default as strings, plus two
 * flags, one of which JsonIgnore keeps out of JSON.
 */
using Newtonsoft.Json;

namespace Velrirex.Robot.Service.Abstractions.Entity
{
    public class Argument
    {
        public string Name { get; set; }

        public string Value { get; set; }

        public string Type { get; set; }


        /// <summary>
        /// 针对加密Agent需要添加额外信息
        /// 控制台 or 交互会话通过MQ传递到SERVICE后的一个附加属性，用来标识数据是否已经被加过密，不需要入表
        /// </summary>
        [JsonIgnore]
        public bool IsRequiredEncryption { get; set; }

        public string DefaultValue { get; set; }

        public bool IgnoreValueSupportCheck { get; set; }
    }
}
