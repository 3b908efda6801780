/*
 * Carries one job output as a name and a text value, copied from an OutputModel.
 */
using Velrirex.Robot.Service.Abstractions.Model;
using Newtonsoft.Json;

namespace Velrirex.Robot.Service.Abstractions.Controller.Api.Dto
{
    public class JobOutputItemDto
    {
        public JobOutputItemDto()
        {
        }

        public JobOutputItemDto(OutputModel model)
        {
            // A null model leaves both Name and Value null instead of throwing.
            if (model != null)
            {
                Name = model.Name;
                Value = model.Value;
            }
        }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("value")]
        public string Value { get; set; }
    }
}
