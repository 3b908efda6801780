/*
 * Launch description: file path, user, arguments string, an elevation flag and an optional local
 * RDP session target.
 */
namespace BraleVex.DataContract.Robot
{
    public class RunProcessDto
    {
        public string FilePath { get; set; }
        public string UserName { get; set; }
        public bool RunAsAdmin { get; set; }
        public bool RunInLocalRdpSession { get; set; }
        public uint LocalRdpSessionId { get; set; }
        public string Arguments { get; set; }
    }
}
