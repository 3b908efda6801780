/*
 * Describes the project.json schema and offers a read-only view over it. ProjectDefinitionModel
 * parses project.json from a package archive or from a project folder, and exposes the project
 * name and whether any dependency comes from the console. ProjectDefinition and
 * ProjectDependencyDefinition map the JSON properties one to one and can produce independent
 * copies through Clone.
 */
using Velrirex.Robot.Workflow.Package;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Velrirex.Robot.Workflow.Project
{
    public class ProjectDefinitionModel
    {
        /// <summary>
        /// Null when project.json was absent or blank, or when the parameterless constructor was
        /// used; every property then falls back to null or false.
        /// </summary>
        private readonly ProjectDefinition _projectDefinition;

        internal ProjectDefinitionModel()
        {

        }

        /// <summary>
        /// 是否有从console获取的依赖项
        /// </summary>
        public bool HasConsoleDependency => _projectDefinition?.HasConsoleDependency ?? false;

        public string ProjectName => _projectDefinition?.ProjectName;

        /// <summary>
        /// Reads project.json from the package root; a missing or blank entry leaves the definition
        /// null, while malformed JSON throws from Newtonsoft.
        /// </summary>
        public ProjectDefinitionModel(DgsModel model)
        {
            var projectJsonFile = "project.json";
            var projectJson = model.GetFileContentText(projectJsonFile);
            if (!string.IsNullOrWhiteSpace(projectJson))
            {
                _projectDefinition = JsonConvert.DeserializeObject<ProjectDefinition>(projectJson);
            }
        }

        /// <summary>
        /// projectPath is the project folder; nothing is read when it has no project.json.
        /// </summary>
        public ProjectDefinitionModel(string projectPath)
        {
            var fileName = Path.Combine(projectPath, "project.json");
            if (File.Exists(fileName))
            {
                var json = File.ReadAllText(fileName);
                _projectDefinition = JsonConvert.DeserializeObject<ProjectDefinition>(json);
            }
        }
    }

    #region ProjectDefinition

    [Serializable]
    public class ProjectDefinition : ICloneable
    {
        /// <summary>
        /// Defaults such as this one stay in place when the JSON omits the property, since
        /// Newtonsoft assigns only the properties that are present.
        /// </summary>
        [JsonProperty("SchemaVersion")]
        public string SchemaVersion { get; set; } = "3.0";

        [JsonProperty("ProjectName")]
        public string ProjectName { get; set; }

        [JsonProperty("Version")]
        public string Version { get; set; }

        [JsonProperty("ProjectType")]
        public string ProjectType { get; set; }

        [JsonProperty("HashValue")]
        public string HashValue { get; set; }

        [JsonProperty("Description")]
        public string Description { get; set; }

        [JsonProperty("Author")]
        public string Author { get; set; }

        [JsonProperty("Company")]
        public string Company { get; set; }

        [JsonProperty("License")]
        public string License { get; set; }

        [JsonProperty("ProjectEntryItem")]
        public string ProjectEntryItem { get; set; }

        [JsonProperty("Items")]
        public List<string> Items { get; set; }

        [JsonProperty("TargetFramework")]
        public string TargetFramework { get; set; } = ".NETFramework,Version=v4.6.1";

        /// <summary>
        /// Starts as an empty list, but an explicit JSON null replaces it with null, which
        /// HasConsoleDependency treats as false.
        /// </summary>
        [JsonProperty("ProjectDependencies")]
        public List<ProjectDependencyDefinition> ProjectDependencies { get; set; } = new List<ProjectDependencyDefinition>();

        /// <summary>
        /// 是否有从console获取的依赖项
        /// </summary>
        public bool HasConsoleDependency => ProjectDependencies?.Any(p => p.IsFromConsole) == true;

        /// <summary>
        /// Builds a new definition with fresh Items and dependency lists, so edits to the copy do
        /// not touch the original; a null Items list becomes an empty one.
        /// </summary>
        public object Clone()
        {
            var project = new ProjectDefinition();

            project.ProjectName = this.ProjectName;
            project.Version = this.Version;
            project.SchemaVersion = this.SchemaVersion;
            project.ProjectType = this.ProjectType;
            project.Description = this.Description;
            project.Author = this.Author;
            project.Company = this.Company;
            project.License = this.License;
            project.ProjectEntryItem = this.ProjectEntryItem;

            project.Items = new List<string>();
            if (Items != null)
            {
                project.Items.AddRange(Items);
            }

            project.TargetFramework = this.TargetFramework;
            project.ProjectDependencies = new List<ProjectDependencyDefinition>();
            if (ProjectDependencies != null)
            {
                foreach (var definition in ProjectDependencies)
                {
                    // Null dependency entries are dropped, so the copy can hold fewer items than
                    // the source.
                    if (definition != null)
                    {
                        project.ProjectDependencies.Add(definition.Clone() as ProjectDependencyDefinition);
                    }
                }
            }

            return project;
        }
    }

    [Serializable]
    public class ProjectDependencyDefinition : ICloneable
    {
        [JsonProperty("Id")]
        public string Id { get; set; }

        [JsonProperty("AutoUpgrade")]
        public bool AutoUpgrade { get; set; }

        [JsonProperty("UpgradeVersionPattern")]
        public string UpgradeVersionPattern { get; set; }

        [JsonProperty("Type")]
        public string Type { get; set; }
        /// <summary>
        /// Dependency types that mark an item as coming from the console.
        /// </summary>
        private static readonly List<string> FromConsoleTypes = new List<string>() { "ActivityOrCodeFromConsole", "SelectorFromConsole" };
        /// <summary>
        /// Matches either type name ignoring case; a null Type matches neither and gives false.
        /// </summary>
        public bool IsFromConsole => FromConsoleTypes.Any(p => p.Equals(Type, StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// All four members are strings or a bool, so this member-wise copy shares nothing mutable
        /// with the source.
        /// </summary>
        public object Clone()
        {
            return new ProjectDependencyDefinition()
            {
                Id = this.Id,
                AutoUpgrade = this.AutoUpgrade,
                UpgradeVersionPattern = this.UpgradeVersionPattern,
                Type = this.Type
            };
        }
    }

    #endregion
}
