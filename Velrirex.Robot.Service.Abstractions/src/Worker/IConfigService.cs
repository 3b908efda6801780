/*
 * Exposes the current user configuration and culture. It resolves database file paths either
 * globally or per user sid. It reads, saves and deletes generic typed config files in the same two
 * scopes, and OnUserConfigChanged lets other code follow configuration changes.
 */
using System;
using Velrirex.Robot.Common;
using Velrirex.Robot.Service.Abstractions.Model;
using Velrirex.Robot.Service.Abstractions.Worker.Config;
using System.Globalization;

namespace Velrirex.Robot.Service.Abstractions.Worker
{
	public interface IConfigService : IService
	{
		UserConfig UserConfig { get; }
		CultureInfo CurrentCulture { get; }
		void SaveUserConfig(UserConfigModel config);
		string GetGlobalDbPath(string dbFileName);
		string GetUserDbPath(string sid, string dbFileName);
		T? GetGlobalCommonConfig<T>(string fileName);
		T? GetUserCommonConfig<T>(string sid, string fileName);
		void SaveGlobalCommonConfig<T>(string fileName, T model);
		void SaveUserCommonConfig<T>(string sid, string fileName, T model);
		void DeleteGlobalCommonConfig(string fileName);
		void DeleteUserCommonConfig(string sid, string fileName);
		event EventHandler<UserConfigChangedEventArgs> OnUserConfigChanged;
	}
}
