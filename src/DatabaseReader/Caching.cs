/*
 * Wraps the process-wide MemoryCache.Default in static helpers, so every caller shares one
 * key-value store; ConfigClient keeps configuration values here.
 */
using System;
using System.Runtime.Caching;
using System.Collections.Generic;
using System.Linq;

namespace IconFinder.DatabaseReader
{
    public class Caching
    {

        private static readonly MemoryCache _objectCache = MemoryCache.Default;

        public static void AddCache(string cacheKey, object cacheItem)
        {
            // A default policy has no expiry, so an entry stays until it is removed or evicted
            // under memory pressure.
            var policy = new CacheItemPolicy();

            _objectCache.Set(cacheKey, cacheItem, policy);
        }

        public static object GetItem(string cacheKey)
        {
            return _objectCache[cacheKey];
        }

        public static void RemoveCache(string cacheKey)
        {
            if (IsCacheExists(cacheKey))
                _objectCache.Remove(cacheKey);
        }

        public static bool IsCacheExists(string cacheKey)
        {
            return _objectCache.Contains(cacheKey);
        }

        public static void ClearAll()
        {
            // Keys are copied into a list first, so removing them does not change the cache while
            // it is being enumerated.
            var cachekeys = _objectCache.Select(keyValue => keyValue.Key).ToList();
            foreach (var key in cachekeys)
                _objectCache.Remove(key);
        }
    }
}
