/*
 * ConfigContext over a UserConfigProvider that adds an in-memory cache: Get serves cached values
 * and stores what it loads, and Save writes through the base and evicts the entry so the next Get
 * rereads the file.
 */
using System;
using System.Collections.Generic;
using Velrirex.Robot.Cache;
using Velrirex.Robot.Common;
using Velrirex.Robot.Common.Enums;
using Velrirex.Robot.Config;
using BraleVex.CommonLib;
using Newtonsoft.Json;

namespace Velrirex.Robot.Service.Worker.Service.Config
{
    internal class UserConfigContext : ConfigContext
    {
        private readonly ICacheProvider _cacheProvider;

        public UserConfigContext(string configPath, string userConfigFileName) : base(new UserConfigProvider(configPath, userConfigFileName))
        {
            _cacheProvider = new LocalCacheProvider();
        }

        public override T Get<T>(string index = null)
        {
            // Only the UserConfigProvider passed by the constructor is supported; any other
            // provider throws NotSupportedException.
            if (ConfigService is not UserConfigProvider)
            {
                throw new NotSupportedException(nameof(ConfigService));
            }
            var cacheKey = GetByIndex<T>(index);
            var cachedResult = _cacheProvider.Get<T>(cacheKey);
            // A null result is stored but never served, so a missing config is reloaded on every
            // call.
            if (cachedResult != null)
            {
                return cachedResult;
            }
            var result = base.Get<T>(index);
            _cacheProvider.Set(cacheKey, result, cacheKey);
            return result;
        }

        public override void Save<T>(T configGroup, string index = null, bool isFormatted = false)
        {
            base.Save(configGroup, index, isFormatted);
            var cacheKey = GetByIndex<T>(index);
            _cacheProvider.Remove(cacheKey);
        }
    }
}
