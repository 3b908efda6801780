/*
 * Wraps a package of the default kind and reads its arguments.json and project settings from the
 * archive lazily, on first use. Equality and hashing are based on the archive's MD5.
 */
using Velrirex.Robot.Common.Enums;
using Velrirex.Robot.Workflow.Project;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Security.Cryptography;

namespace Velrirex.Robot.Workflow.Package
{
    public class DgsModel : ZipPackageModel
    {
        private Lazy<DgsArgumentsDefinition> _arguments;
        private Lazy<ProjectSettingModel> _projectSetting;
        /// <summary>
        /// Shares the given model's bytes and project definition through the base copy constructor;
        /// neither lazy value is read here.
        /// </summary>
        internal DgsModel(ZipPackageModel model) : base(model)
        {
            _arguments = new Lazy<DgsArgumentsDefinition>(GetArguments);
            _projectSetting = new Lazy<ProjectSettingModel>(GetProjectSetting);
        }

        public override List<ArgumentsItem> Arguments => _arguments.Value?.Arguments;

        public override string ArgumentString => _arguments.Value?.Origin;

        /// <summary>
        /// Null when the settings lack a General RunAsAdmin entry or its text does not parse as a
        /// boolean.
        /// </summary>
        public override bool? IsRunAsAdmin => _projectSetting.Value?.GetRunAsAdmin();
        public override bool Equals(object obj)
        {
            var model = obj as DgsModel;
            if (model == null) return false;

            return string.Equals(this.Md5, model.Md5);
        }

        protected DgsArgumentsDefinition GetArguments()
        {
            return DgsArgumentsDefinition.GetFromDgs(this);
        }

        protected ProjectSettingModel GetProjectSetting()
        {
            return new ProjectSettingModel(this);
        }

        public override int GetHashCode()
        {
            return unchecked(315547880 * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.Md5));
        }

        /// <summary>
        /// Drops the cached argument loader before releasing the base package's path and bytes.
        /// </summary>
        public override void Dispose()
        {
            _arguments = null;
            base.Dispose();
        }
    }
}
