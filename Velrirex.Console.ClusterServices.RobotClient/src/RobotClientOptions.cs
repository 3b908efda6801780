namespace Velrirex.Console.ClusterServices.RobotClient;

using Microsoft.AspNetCore.Http.Connections;

using System;

public class RobotClientOptions
{
	/// <summary>
	/// clientId for the authentication
	/// </summary>
	public string ClientId { get; set; }

	/// <summary>
	/// clientSecret for the authentication
	/// </summary>
	public string ClientSecret { get; set; }

	/// <summary>
	/// used to get the access token
	/// </summary>
	public string AuthenticationUrl { get; set; }

	/// <summary>
	/// robot console url for the signalR connection
	/// </summary>
	public string RobotServerUrl { get; set; }

	/// <summary>
	/// Robot MachineCode for writing chache
	/// </summary>
	public string MachineCode { get; set; }

	/// <summary>
	/// SignalR disconnect will try again after waiting for the time specified in this setting. Default at 10 seconds.
	/// </summary>
	public int ReconnectIntervalSeconds { get; set; } = 10;

	/// <summary>
	/// WebSockets unless changed; the long-polling suffix below is kept separately for the
	/// long-polling transport.
	/// </summary>
	public HttpTransportType TransportType { get; set; } = HttpTransportType.WebSockets;

	public String LongPollingUrlSuffix { get; set; } = "longpolling";
}
