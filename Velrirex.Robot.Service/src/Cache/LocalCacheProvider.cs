using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Caching;


namespace Velrirex.Robot.Cache;

/// <summary>
/// Every instance shares MemoryCache.Default, so keys are process-wide and visible to all
/// providers.
/// </summary>
public class LocalCacheProvider : ICacheProvider
{
    protected ObjectCache Cache => MemoryCache.Default;

    public T Get<T>(string key)
    {
        return (T)Cache[key];
    }

    /// <summary>
    /// Expiry uses local wall-clock time; zero or negative minutes give an entry that is already
    /// expired.
    /// </summary>
    public void Set(string key, object data, int cacheTimeInMinutes)
    {
        if (!CheckCacheData(data)) return;
        var policy = new CacheItemPolicy
        {
            AbsoluteExpiration = DateTime.Now + TimeSpan.FromMinutes(cacheTimeInMinutes)
        };
        // Set replaces any existing entry under the same key.
        Cache.Set(new CacheItem(key, data), policy);
    }

    public void Set(string key, object data, string dependFile)
    {
        if (!CheckCacheData(data)) return;
        if (!File.Exists(dependFile))
            throw new FileNotFoundException(dependFile);

        var policy = new CacheItemPolicy();
        policy.ChangeMonitors.Add(new HostFileChangeMonitor(new List<string> { Path.GetFullPath(dependFile) }));
        // The policy has no expiration, so the entry stays until removed, evicted, or the
        // dependency file changes. Set replaces any existing entry under the same key.
        Cache.Set(new CacheItem(key, data), policy);
    }

    public bool IsSet(string key)
    {
        return (Cache.Contains(key));
    }

    public void Remove(string key)
    {
        Cache.Remove(key);
    }

    public void RemoveByPattern(string pattern)
    {
        this.RemoveByPattern(pattern, Cache.Select(p => p.Key));
    }

    /// <summary>
    /// Null and empty collections are never cached; a string counts as a collection, so an empty
    /// string is skipped.
    /// </summary>
    private bool CheckCacheData(object data)
    {
        if (data == null) return false;
        return !(data is IEnumerable enumerable) || enumerable.GetEnumerator().MoveNext();
    }
}
