/*
 * Holds the fields of a package import request (name, version, content, description, publisher and
 * release log) and passes the Windows user name and sid to UserRequestBase.
 */
namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    public class ImportLocalPackageRequest : UserRequestBase
    {
        public string Name { get; set; }
        public string Version { get; set; }

        /// <summary>
        /// Package content is given either as bytes or as a file path.
        /// </summary>
        public byte[] File { get; set; }
        public string FilePath { get; set; }
        public string Description { get; set; }
        public string PublishBy { set; get; }
        public string ReleaseLog { set; get; }

        public ImportLocalPackageRequest(string windowsUserName, string sid) : base(windowsUserName, sid)
        {
        }

        /// <summary>
        /// For callers without a sid, the base receives null.
        /// </summary>
        public ImportLocalPackageRequest(string windowsUserName) : base(windowsUserName, null)
        {
        }
    }
}
