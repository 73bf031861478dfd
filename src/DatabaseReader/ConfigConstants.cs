/*
 * Shared constants: the cache key for the full configuration list, and the long error codes that
 * ConfigClient and ConfigManager return instead of throwing.
 */
namespace IconFinder.DatabaseReader
{
    public class ConfigConstants
    {
        /// <summary>
        /// Key under which the whole list of ConfigValues is cached.
        /// </summary>
        public const string AllConfigCacheKey = "AllConfigKeys";   
    }

    /// <summary>
    /// All of these codes differ from 0, which callers treat as success.
    /// </summary>
    public class ErrorConstants
    {
        public const long ConfigKeyError = 832001;
        public const long ConfigValueError=832002;
        public const long ModuleNameError = 832003;
        public const long SubModuleNameError = 832004;
        public const long ConfigClientException = 832005;
        public const long ConfigManagerException = 832006;
        public const long DBSettingsFileNotFound = 832007;
        public const long DecryptError = 832008;
    }
}
