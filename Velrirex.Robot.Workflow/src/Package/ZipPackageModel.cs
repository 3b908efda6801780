/*
 * Represents a robot package archive (.dgs or .zip), held either as a file path or as an in-memory
 * byte array. Load validates the input, confirms a VelrirexRPA.json or project.json entry at the
 * archive root, and reads project.json to pick the package kind. It then returns a DgsModel or
 * ClickniumPackageModel built by copying the validated base model's state. Every read opens a
 * fresh stream through GetFileStream, which prefers the file path over the bytes, and the project
 * definition, MD5 and package type are each computed lazily once. SaveAs gives an in-memory
 * package a file path, which Export needs before it extracts the archive with entry-path checks.
 */
using Velrirex.Robot.Common.Enums;
using Velrirex.Robot.Workflow.Project;
using Ionic.Zip;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;

namespace Velrirex.Robot.Workflow.Package
{
    public class ZipPackageModel : IDisposable
    {
        /// <summary>
        /// When set, all reads go to this file; SaveAs replaces it and Dispose clears it.
        /// </summary>
        private string _filePath;
        /// <summary>
        /// Holds the bytes for in-memory packages; for file-based ones it reads the whole file only
        /// if something asks for Value.
        /// </summary>
        private Lazy<byte[]> _bytes;
        /// <summary>
        /// Hex MD5 of the entire archive, computed on first access; the copy constructor does not
        /// share it, so each wrapper computes its own.
        /// </summary>
        private readonly Lazy<string> _md5;
        private readonly Lazy<ProjectDefinition> _projectDefinition;
        private readonly Lazy<PackageType> _packageType;
        private static readonly List<string> _supportExtension = new List<string>() { ".dgs", ".zip" };
        /// <summary>
        /// Archive length in bytes, fixed at construction; for a file it is the length at that
        /// moment, even if the file changes later.
        /// </summary>
        private readonly long _size;
        /// <summary>
        /// The factory checks that the package is non-empty and has a project or VelrirexRPA marker
        /// file, then returns the subclass matching the project type.
        /// </summary>
        public static ZipPackageModel Load(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
            {
                throw new IllegalPackgeException("is empty file");
            }
            // Only a null or zero-length array is rejected up front; bytes that are not a zip
            // archive make the ZipArchive in CheckSupportToImport throw InvalidDataException
            // rather than a package exception.
            var model = new ZipPackageModel(bytes);
            if (!model.CheckSupportToImport())
            {
                throw new InvalidPackageException("invalid package");
            }
            // GetProjectType reads project.json through the lazy definition, and the subclass
            // reuses that cached result through the copy constructor.
            switch (model.GetProjectType())
            {
                case PackageType.VelrirexDgs:
                    return new DgsModel(model);
                case PackageType.Clicknium:
                    return new ClickniumPackageModel(model);
            }

            throw new InvalidPackageException();
        }

        public static ZipPackageModel Load(string filePath)
        {
            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException();
            }

            var info = new FileInfo(filePath);

            // The extension check ignores case, so Pkg.ZIP is accepted, while any other extension
            // is rejected before the file is opened.
            if (!_supportExtension.Contains(info.Extension.ToLower()))
            {
                throw new IllegalPackgeException("invalid extension");
            }

            var model = new ZipPackageModel(filePath);
            if (!model.CheckSupportToImport())
            {
                throw new InvalidPackageException("invalid package");
            }

            switch (model.GetProjectType())
            {
                case PackageType.VelrirexDgs:
                    return new DgsModel(model);
                case PackageType.Clicknium:
                    return new ClickniumPackageModel(model);
            }

            throw new InvalidPackageException();
        }




        public ProjectDefinition ProjectDefinition => _projectDefinition.Value;

        public string Md5 => _md5.Value;

        public PackageType Type => _packageType.Value;

        public long Size => _size;

        public virtual List<ArgumentsItem> Arguments { get; } = new List<ArgumentsItem>();

        public virtual string ArgumentString { get; }

        public virtual bool? IsRunAsAdmin { get; }

        /// <summary>
        /// Copies path, bytes, definition, type and size from the given model so the archive is not
        /// read again; _md5 is left to this() and recomputed on demand.
        /// </summary>
        internal ZipPackageModel(ZipPackageModel model) : this()
        {
            _filePath = model._filePath;
            _bytes = model._bytes;
            _projectDefinition = model._projectDefinition;
            _packageType = model._packageType;
            _size = model._size;
        }

        internal ZipPackageModel(string filePath) : this()
        {
            _filePath = filePath;
            _bytes = new Lazy<byte[]>(GetBytes);
            _size = new FileInfo(filePath).Length;
        }

        /// <summary>
        /// Keeps the caller's array itself, so changes made to it after loading alter what later
        /// reads see.
        /// </summary>
        internal ZipPackageModel(byte[] bytes) : this()
        {
            _filePath = null;
            _bytes = new Lazy<byte[]>(() => bytes);
            _size = bytes.Length;
        }

        /// <summary>
        /// Creates the lazy values that every constructor needs; the chained constructors then set
        /// path, bytes and size.
        /// </summary>
        protected ZipPackageModel()
        {
            _projectDefinition = new Lazy<ProjectDefinition>(GetProjectDefinition);
            _md5 = new Lazy<string>(GetMd5Hash);
            _packageType = new Lazy<PackageType>(GetProjectType);
        }

        /// <summary>
        /// Opens the archive only to look up the marker entries; GetEntry matches names exactly, so
        /// the markers must sit at the root with this casing.
        /// </summary>
        protected virtual bool CheckSupportToImport()
        {
            using (var stream = GetFileStream())
            {
                var zipArchive = new ZipArchive(stream);
                // Either marker entry at the package root is enough; a package with only
                // VelrirexRPA.json has no definition and is treated as the default kind.
                return zipArchive.GetEntry("VelrirexRPA.json") != null || zipArchive.GetEntry("project.json") != null;
            }
        }

        protected byte[] GetBytes()
        {
            return File.ReadAllBytes(_filePath);
        }

        /// <summary>
        /// Hashes the whole archive stream and formats each byte as two lowercase hex digits, so
        /// bytes 0x1C 0x4E start the string with 1c4e. Any failure, including a missing file, is
        /// rethrown as InvalidOperationException with the original as the inner exception.
        /// </summary>
        private string GetMd5Hash()
        {
            try
            {
                byte[] retVal = null;
                using (var fileStream = GetFileStream())
                {
                    using (System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider())
                    {
                        retVal = md5.ComputeHash(fileStream);
                    }
                }
                var sb = new System.Text.StringBuilder();
                for (int i = 0; i < retVal.Length; i++)
                {
                    sb.Append(retVal[i].ToString("x2"));
                }
                return sb.ToString();
            }
            catch (Exception e)
            {
                throw new InvalidOperationException("GetMd5Hash fail,error:" + e.Message, e);
            }
        }

        /// <summary>
        /// Each call returns a new stream that the caller must dispose.
        /// </summary>
        protected Stream GetFileStream()
        {
            if (!string.IsNullOrWhiteSpace(_filePath))
            {
                // The share flags let other processes read, write or delete the file while this
                // stream is open.
                return new FileStream(_filePath, FileMode.Open, FileAccess.Read, FileShare.Delete | FileShare.Read | FileShare.Write);
            }
            else
            {
                return new MemoryStream(this._bytes.Value);
            }
        }

        /// <summary>
        /// File.Copy without overwrite throws when fileName already exists; on success the model
        /// switches to the new file for all later reads.
        /// </summary>
        public void SaveAs(string fileName)
        {
            if (!string.IsNullOrWhiteSpace(_filePath))
            {
                File.Copy(_filePath, fileName);
            }
            else
            {
                File.WriteAllBytes(fileName, this._bytes.Value);
            }

            _filePath = fileName;
        }

        /// <summary>
        /// Every entry is checked before anything is written, so a single entry whose path leaves
        /// the target aborts the whole export; an empty targetPath is checked against the current
        /// directory.
        /// </summary>
        public void Export(string targetPath)
        {
            if (string.IsNullOrWhiteSpace(_filePath))
                throw new NotSavedException("must be saved before export");
            using (var zip = Ionic.Zip.ZipFile.Read(_filePath))
            {
                var baseFolder = Path.GetFullPath(string.IsNullOrEmpty(targetPath) ? Directory.GetCurrentDirectory() : targetPath);
                foreach (var entry in zip)
                {
                    if (!IsInsideFolder(baseFolder, entry.FileName))
                    {
                        throw new InvalidPackageException("invalid entry path: " + entry.FileName);
                    }
                }
                // Existing files with the same names are replaced without prompting.
                zip.ExtractAll(targetPath, ExtractExistingFileAction.OverwriteSilently);
            }
        }

        /// <summary>
        /// Resolves the entry path under the base folder and accepts it only if the result stays
        /// inside. Example: base C:\out and entry ../a.txt resolve to C:\a.txt, which does not
        /// start with C:\out\, so the entry is rejected; an empty name is accepted.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string entryName)
        {
            if (string.IsNullOrEmpty(entryName))
            {
                return true;
            }
            // The trailing separator keeps a sibling such as C:\outside from passing the prefix
            // test for C:\out.
            var root = baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseFolder : baseFolder + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(Path.Combine(root, entryName.Replace('/', Path.DirectorySeparatorChar)));
            // The comparison ignores case; the second test accepts an entry that resolves to the
            // base folder itself.
            return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase)
                || string.Equals(fullPath, baseFolder, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Clears the path and bytes and forces a full garbage collection; a definition, type or
        /// MD5 already computed stays cached and readable.
        /// </summary>
        public virtual void Dispose()
        {
            _filePath = null;
            _bytes = null;
            GC.Collect();
        }

        /// <summary>
        /// Returns the UTF-8 text of an archive entry, or null when the entry is absent; names
        /// match exactly and use forward slashes.
        /// </summary>
        internal string GetFileContentText(string file)
        {
            using (var stream = GetFileStream())
            {
                var zipArchive = new ZipArchive(stream);
                var entry = zipArchive.GetEntry(file);
                if (entry == null)
                {
                    return null;
                }

                using (var fileStream = entry.Open())
                {
                    // The buffer is sized to the entry's uncompressed length and filled in a loop,
                    // because a single Read may return fewer bytes; a stream that ends early
                    // leaves the remaining bytes zero.
                    var buffer = new byte[entry.Length];
                    var offset = 0;
                    while (offset < buffer.Length)
                    {
                        var read = fileStream.Read(buffer, offset, buffer.Length - offset);
                        if (read <= 0) break;
                        offset += read;
                    }
                    // The leading byte order mark is dropped so that JSON parsers receive plain
                    // text.
                    if (buffer.Length >= 3 && buffer[0] == 0xef && buffer[1] == 0xbb && buffer[2] == 0xbf) // remove BOM
                    {
                        return Encoding.UTF8.GetString(buffer, 3, buffer.Length - 3);
                    }
                    else
                    {
                        return Encoding.UTF8.GetString(buffer);
                    }
                }
            }
        }


        /// <summary>
        /// Opens the archive again only to test whether the entry name exists.
        /// </summary>
        internal bool CheckFileContentExists(string file)
        {
            using (var stream = GetFileStream())
            {
                var zipArchive = new ZipArchive(stream);
                var entry = zipArchive.GetEntry(file);
                return entry != null;
            }

        }


        /// <summary>
        /// Null when project.json is missing or blank; malformed JSON throws from Newtonsoft, and
        /// the lazy wrapper caches that exception.
        /// </summary>
        protected ProjectDefinition GetProjectDefinition()
        {
            var projectJsonFile = "project.json";
            var projectJson = GetFileContentText(projectJsonFile);
            if (string.IsNullOrWhiteSpace(projectJson))
            {
                return null;
            }

            return JsonConvert.DeserializeObject<ProjectDefinition>(projectJson);
        }

        /// <summary>
        /// Only a ProjectType equal to clicknium, in any casing, selects Clicknium; every other
        /// value, including a missing project.json, falls back to VelrirexDgs.
        /// </summary>
        public PackageType GetProjectType()
        {
            if (this.ProjectDefinition?.ProjectType?.ToLower() == "clicknium")
            {
                return PackageType.Clicknium;
            }
            else
            {
                return PackageType.VelrirexDgs;
            }
        }
    }

    /// <summary>
    /// Raised in the code shown for empty input, an unsupported extension, a missing execution
    /// entry or unreadable arguments.
    /// </summary>
    public class IllegalPackgeException : Exception
    {
        public IllegalPackgeException(string message) : base(message)
        {

        }
    }
    /// <summary>
    /// Raised when neither marker entry exists at the archive root.
    /// </summary>
    public class InvalidPackageException : Exception
    {
        public InvalidPackageException()
        {

        }
        public InvalidPackageException(string message) : base(message)
        {

        }
    }

    /// <summary>
    /// Raised by Export when the model has no file path yet.
    /// </summary>
    public class NotSavedException : Exception
    {
        public NotSavedException(string message) : base(message)
        {

        }
    }
}
