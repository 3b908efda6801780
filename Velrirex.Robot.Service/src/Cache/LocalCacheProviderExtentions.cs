/*
 * Removes the cache entries whose keys match a case-insensitive regular expression, using the
 * provider's own Remove for each one.
 */
using System.Text.RegularExpressions;

namespace Velrirex.Robot.Cache;

public static class LocalCacheProviderExtentions
{
    public static void RemoveByPattern(this ICacheProvider cacheManager, string pattern, IEnumerable<string> keys)
    {
        var regex = new Regex(pattern,
            RegexOptions.Singleline | RegexOptions.Compiled |
            RegexOptions.IgnoreCase);
        // ToList finishes all matching before any removal starts, so the key sequence is not read
        // while entries are being removed.
        var keysToRemove = keys.Where(p => regex.IsMatch(p.ToString())).ToList();

        foreach (var key in keysToRemove)
        {
            cacheManager.Remove(key);
        }
    }
}
