/*
 * Maps the project settings JSON onto Newtonsoft.Json classes. A definition holds a list of
 * setting groups, and each group names its location and holds string key/value properties.
 * CreateFromJson turns the file's text into that tree.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Velrirex.Project.Models
{
    /// <summary>
    /// The project's settings file: groups of key/value settings, each group at a location such as
    /// "General".
    /// </summary>
    public class ProjectSettingDefinition
    {
        [JsonProperty("Settings")]
        public List<ProjectSettingGroup> Settings { get; set; } = new List<ProjectSettingGroup>();

        /// <summary>
        /// A JSON text without "Settings" keeps the empty list from the initializer. An explicit
        /// "Settings": null or the literal null gives a null list or a null result instead.
        /// </summary>
        public static ProjectSettingDefinition CreateFromJson(string json)
        {
            return JsonConvert.DeserializeObject<ProjectSettingDefinition>(json);
        }
    }

    public class ProjectSettingGroup
    {
        [JsonProperty("SettingLocation")]
        public string SettingLocation { get; set; }

        /// <summary>
        /// Properties are a plain list, so repeated keys are all kept in file order and nothing
        /// here picks one of them.
        /// </summary>
        [JsonProperty("Properties")]
        public List<ProjectSettingProperty> Properties { get; set; } = new List<ProjectSettingProperty>();
    }

    public class ProjectSettingProperty
    {
        [JsonProperty("Key")]
        public string Key { get; set; }

        [JsonProperty("Value")]
        public string Value { get; set; }
    }

    public static class ProjectSettingConst
    {
        /// <summary>
        /// 项目设置文件相对于项目根目录的路径
        /// </summary>
        public const string SettingJsonFileRelativePath = ".settings\\project.settings.json";
    }
}
