/*
 * Serializable request to run a project path for a user, with arguments and a culture name.
 */
using static Velrirex.Robot.Common.Cultures;
using System;
using System.Collections.Generic;

namespace Velrirex.Robot.Service.Abstractions.Controller.Api.Dto
{
    [Serializable]
    public sealed class RunProjectRequest
    {
        public RunProjectRequest()
        {
            // Starts from the default culture's name, which callers or deserialization may
            // overwrite.
            this.CultureLang = DefaultCulture.ToString();
        }

        public string ProjectPath { get; set; }

        public string CultureLang { get; set; }

        public List<ArgumentItem> Arguments { get; set; }

        public string UserName { get; set; }
    }
}
