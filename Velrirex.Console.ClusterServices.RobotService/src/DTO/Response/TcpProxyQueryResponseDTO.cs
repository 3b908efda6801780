using System.Collections.Generic;

namespace Velrirex.Console.ClusterServices.RobotService.DTO.Response
{
    /// <summary>
    /// The tcpproxy query response dto.
    /// </summary>
    public class TcpProxyQueryResponseDTO
    {
        /// <summary>
        /// Gets or sets the proxies.
        /// </summary>
        public List<Proxies> Proxies { get; set; }
    }

    /// <summary>
    /// The conf.
    /// </summary>
    public class Conf
    {
        /// <summary>
        /// Gets or sets the remote port.
        /// </summary>
        public int Remote_port { get; set; }
    }

    /// <summary>
    /// The proxies.
    /// </summary>
    public class Proxies
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The Name of the proxies.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the conf.
        /// </summary>
        public Conf Conf { get; set; }
    }
}
