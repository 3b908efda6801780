/*
 * Wraps a package whose project type is clicknium and requires the archive to contain an entry
 * named after the project. Arguments are parsed lazily from arguments.json on the first access of
 * Arguments or ArgumentString. Equality is decided by the archive's MD5 alone.
 */
using Velrirex.Robot.Workflow.Project;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SharedResources;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using static Velrirex.Robot.Workflow.Package.ClickniumArgumentsDefinition;

namespace Velrirex.Robot.Workflow.Package
{
    public class ClickniumPackageModel : ZipPackageModel
    {
        private static readonly VelrirexLogger _logger = VelrirexLogger.GetLogger<ClickniumPackageModel>();

        /// <summary>
        /// Parsed once on first use; if parsing throws, Lazy caches the exception and every later
        /// access rethrows it.
        /// </summary>
        private Lazy<ClickniumArgumentsDefinition> _arguments;

        public ClickniumPackageModel(ZipPackageModel model) : base(model)
        {
            // ExecutionFileName comes from the ProjectName in project.json, so a package whose
            // archive lacks an entry with that exact name is rejected here with
            // IllegalPackgeException.
            if (!this.CheckFileContentExists(ExecutionFileName))
            {
                throw new IllegalPackgeException("exe missing");
            }

            _arguments = new Lazy<ClickniumArgumentsDefinition>(GetArguments);
        }
        /// <summary>
        /// Null only when arguments.json is absent or blank; an empty array gives an empty list.
        /// </summary>
        public override List<ArgumentsItem> Arguments => _arguments.Value?.Arguments;

        /// <summary>
        /// Raw arguments.json text; null when the array was empty.
        /// </summary>
        public override string ArgumentString => _arguments.Value?.OriginText;

        /// <summary>
        /// Any failure while reading or deserializing is logged and replaced by
        /// IllegalPackgeException, which surfaces from the Arguments or ArgumentString getter
        /// rather than from the constructor.
        /// </summary>
        protected ClickniumArgumentsDefinition GetArguments()
        {
            try
            {
                return ClickniumArgumentsDefinition.GetFromPackage(this);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "load arguments of package error");
                throw new IllegalPackgeException("invalid arguments");
            }
        }

        public string ExecutionFileName => this.ProjectDefinition?.ProjectName;

        /// <summary>
        /// Two models are equal when their whole-archive MD5 strings match, regardless of where
        /// each was loaded from; computing Md5 reads the full archive.
        /// </summary>
        public override bool Equals(object obj)
        {
            var model = obj as ClickniumPackageModel;
            if (model == null) return false;
            return string.Equals(this.Md5, model.Md5);
        }

        /// <summary>
        /// Derived only from Md5, so models that compare equal also hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return unchecked(315547880 * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.Md5));
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        /// <summary>
        /// calculate the hash of the execution file
        /// </summary>
        /// <returns></returns>
        private string GetHash()
        {
            try
            {
                using (var zipStream = GetFileStream())
                {
                    if (zipStream == null || zipStream.Length == 0)
                    {
                        return null;
                    }
                    var zipfile = new ZipArchive(zipStream);
                    var entry = zipfile.GetEntry(this.ExecutionFileName);
                    if (entry == null)
                    {
                        return null;
                    }

                    using (var fileStream = entry.Open())
                    {
                        using (var md5 = MD5.Create())
                        {
                            var hash = md5.ComputeHash(fileStream);
                            var newToken = BitConverter.ToString(hash) + "Q2xpY2tuaXVt";
                            hash = Encoding.UTF8.GetBytes(newToken!);
                            hash = md5.ComputeHash(hash, 0, hash.Length);
                            return BitConverter.ToString(hash).Replace("-", "");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, "calc cc package hash failed");
                return null;
            }
        }
    }
}
