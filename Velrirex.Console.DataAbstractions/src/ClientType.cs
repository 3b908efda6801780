namespace Velrirex.Console.DataAbstractions
{
	/// <summary>
	/// Zero means not set.
	/// </summary>
	public enum ClientType
	{
		/// <summary>
		/// 未设置
		/// </summary>
		Unset = 0,

		/// <summary>
		/// 当前控制台
		/// </summary>
		Console = 1,

		/// <summary>
		/// 应用程序
		/// </summary>
		Apps = 2,

		/// <summary>
		/// 机器人
		/// </summary>
		Robot = 3,

		/// <summary>
		/// Studio
		/// </summary>
		Studio = 4,
	}

	public static class ClientTypeExtensions
	{
		/// <summary>
		/// Unset and undefined values give an empty string, not an exception.
		/// </summary>
		public static string ToResString(this ClientType ctype)
		{
			switch (ctype)
			{
				case ClientType.Apps:return Localization.Resource.Client_Apps;
				case ClientType.Console: return Localization.Resource.Client_Console;
				case ClientType.Robot: return Localization.Resource.Client_Robot;
				case ClientType.Studio: return Localization.Resource.Client_Studio;

				default:return string.Empty;
			}
		}
	}
}
