namespace Velrirex.Robot.Cache;

/// <summary>
/// A keyed object cache; LocalCacheProvider keeps it in process memory.
/// </summary>
public interface ICacheProvider
{
    T Get<T>(string key);

    void Set(string key, object data, int cacheTimeInMinutes);

    void Set(string key, object data, string dependFile);

    bool IsSet(string key);

    void Remove(string key);

    void RemoveByPattern(string pattern);
}
