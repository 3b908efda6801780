namespace Velrirex.Console.Framework.ValueObjects
{
	/// <summary>
	/// Upload channel of a web upload; only held in memory by WebUploadingChannelEntity.
	/// </summary>
	public class StorageUploadingChannel
	{
	}
}
