/*
 * Extends UserConfig with an unlock password that is excluded from JSON and not taken over by the
 * copying constructor.
 */
using Velrirex.Robot.Common;
using Newtonsoft.Json;

namespace Velrirex.Robot.Service.Abstractions.Model
{
    public class UserConfigModel : UserConfig
    {
        [JsonIgnore]
        public string UnlockPassword { get; set; }

        public UserConfigModel()
        {
        }

        public UserConfigModel(UserConfig config) : base(config)
        {
        }
    }
}
