/*
 * Plain data classes for configuration rows. ConfigValues groups keys by module, ConfigKeys holds
 * one key with its parent link and child tree, and DatabaseObject is the database entry that is
 * built from those keys.
 */
using IconFinder.Common;
using System;
using System.Collections.Generic;


namespace IconFinder.DatabaseReader
{
    public class ConfigBase
    {
        public long ConfigId { get; set; }
        public string ModuleName { get; set; }
        public string SubModuleName { get; set; }

        public string AppBuildVersion { get; set; }
        public string AppType { get; set; }

        public long CustomerId { get; set; }

    }

    public class ConfigValues : ConfigBase
    {
        public List<ConfigKeys> Keys { get; set; }
    }

    public class ConfigKeys : ConfigBase
    {
        public string ConfigKey { get; set; }
        public string ConfigValue { get; set; }
        /// <summary>
        /// 1 marks a stored value that ConfigClient decrypts before use.
        /// </summary>
        public int IsEncrypted { get; set; }

        /// <summary>
        /// 0 means a top-level key; TransformDatabases keeps only those.
        /// </summary>
        public long ParentConfigKeyId { get; set; }

        public long ConfigKeyId { get; set; }

        public List<ConfigKeys> ChildKeys { get; set; }
    }

    public class DatabaseObject
    {
        public string ConfigKey { get; set; }
        public string ConfigValue { get; set; }
        public string DisplayName { get; set; }
        public bool Primary { get; set; }
        public DatabaseType Type { get; set; }

    }
}
