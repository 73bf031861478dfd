/*
 * Reads configuration keys for the customer set in ServerContext, through ConfigManager and the
 * shared Caching store, and returns plain values with a long code: 0 for success or an
 * ErrorConstants value, with the lookups catching their own exceptions. GetValues loads the whole
 * list and decrypts it. The string GetValue tries a full list cached under
 * ConfigConstants.AllConfigCacheKey, then a per-key cache entry, then the database, and caches
 * what it reads. The int overload parses that string, and the ConfigValues overload uses only the
 * full-list cache, attaching child trees through GetChildKeys. Transform turns a ConfigValues into
 * a list of DatabaseObject.
 */
using IconFinder.Common;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using Microsoft.Win32;

namespace IconFinder.DatabaseReader
{
    public static class ConfigClient
    {
        /// <summary>
        /// Shared static field that holds the last code from ConfigManager.Get in the string
        /// GetValue; concurrent calls overwrite each other's value.
        /// </summary>
        public static long error;

        #region  Private Methods

        /// <summary>
        /// Reads ReleaseVersion from appSettings; if the setting is missing, ToString throws, and
        /// the calling GetValue reports that as ConfigClientException.
        /// </summary>
        private static string GetAppBuildNo()
        {
            return ConfigurationManager.AppSettings["ReleaseVersion"].ToString();
        }

        #endregion

        #region Client - Methods Like Get, Set

        /// <summary>
        /// Validates both names, loads the customer's rows through ConfigManager.Get and decrypts
        /// in place each key marked IsEncrypted 1. The return is Get's code, or an error code from
        /// the catches.
        /// </summary>
        public static long GetValues(string moduleName, string subModuleName, out IList<ConfigValues> objConfigValuesList)
        {

            objConfigValuesList = new List<ConfigValues>();
            try
            {
                if (string.IsNullOrWhiteSpace(moduleName))
                    return ErrorConstants.ModuleNameError;
                if (string.IsNullOrWhiteSpace(subModuleName))
                    return ErrorConstants.SubModuleNameError;

                // ConfigManager.Get reads only CustomerId from these settings, so the module names
                // set here do not narrow the query.
                ConfigSettings objConfigSettings = new ConfigSettings();
                objConfigSettings.ModuleName = moduleName.ToUpper().Trim();
                objConfigSettings.SubModuleName = subModuleName.ToUpper().Trim();
                objConfigSettings.CustomerId = ServerContext.CustomerId;

                ConfigManager objConfigManager = new ConfigManager();
                objConfigManager.ConnectionString = ServerContext.ConfigManagerConnectionString;
                var result = objConfigManager.Get(objConfigSettings, out objConfigValuesList);

                if (objConfigValuesList.Count > 0)
                {
                    for (int i = 0; i < objConfigValuesList.Count; i++)
                    {
                        var objConfigValue = objConfigValuesList[i];
                        foreach (var objConfig in objConfigValue.Keys)
                        {
                            // Blank values are skipped, so only non-empty encrypted values reach
                            // Decrypt.
                            if (objConfig.IsEncrypted == 1 && !string.IsNullOrWhiteSpace(objConfig.ConfigValue))
                            {
                                objConfig.ConfigValue = EncrypDecrypt.Decrypt(objConfig.ConfigValue, true);
                            }
                        }

                        objConfigValuesList[i] = objConfigValue;
                    }
                }

                return result;
            }

            catch (FileNotFoundException)
            {

                return ErrorConstants.DBSettingsFileNotFound;
            }

            catch (FormatException)
            {

                // A FormatException from any step, such as Decrypt, is reported as DecryptError;
                // keys handled before it keep their decrypted values.
                return ErrorConstants.DecryptError;
            }


            catch (Exception)
            {
                return ErrorConstants.ConfigClientException;
            }


        }

        /// <summary>
        /// Returns the string overload's code unchanged and parses value only when that code is 0
        /// and the string is non-empty. Example: '42' gives 42, while 'abc' leaves value 0 and
        /// still returns 0, because a TryParse failure is not reported.
        /// </summary>
        public static long GetValue(string configkey, string moduleName, string subModuleName, out int value)
        {
            string strValue = string.Empty;
            long result = 0;
            value = 0;
            result = GetValue(configkey, out strValue, moduleName, subModuleName);
            if (result == 0 && !string.IsNullOrEmpty(strValue))
            {
                int.TryParse(strValue, out value);
            }
            return result;
        }

       
















        /// <summary>
        /// Names are upper-cased and trimmed. Lookup goes to the full cached list first, then to a
        /// per-key cache entry, then to the database; value is always plain text, and it is empty
        /// when nothing is found.
        /// </summary>
        public static long GetValue(string configkey, out string value, string moduleName, string subModuleName)
        {
            value = string.Empty;
            var lstConfigValues = new List<ConfigValues>();
            ConfigKeys objConfigKey = null;
            try
            {
                if (string.IsNullOrWhiteSpace(configkey))
                    return ErrorConstants.ConfigKeyError;
                if (string.IsNullOrWhiteSpace(moduleName))
                    return ErrorConstants.ModuleNameError;
                if (string.IsNullOrWhiteSpace(subModuleName))
                    return ErrorConstants.SubModuleNameError;


                ConfigSettings objConfigSettings = new ConfigSettings();
                objConfigSettings.ConfigKey = configkey.ToUpper().Trim();
                objConfigSettings.AppType = ConfigurationManager.AppSettings["AppType"].ToString();
                objConfigSettings.AppBuildVersion = GetAppBuildNo();
                objConfigSettings.ModuleName = moduleName.ToUpper().Trim();
                objConfigSettings.SubModuleName = subModuleName.ToUpper().Trim();
                objConfigSettings.CustomerId = ServerContext.CustomerId;
                // The per-key cache key joins the parts without separators. Example: configkey '
                // port', AppType 'W', build 'B', module 'db' and submodule 'na' give 'PORTWBDBNA'.
                var key = objConfigSettings.ConfigKey + objConfigSettings.AppType + objConfigSettings.AppBuildVersion + objConfigSettings.ModuleName + objConfigSettings.SubModuleName;

                // Once a full list is cached under AllConfigCacheKey, only that list is consulted,
                // and 0 is returned even when the key is missing, with value left empty. A cached
                // object that is not a List<ConfigValues> counts as an empty list.
                if (Caching.IsCacheExists(ConfigConstants.AllConfigCacheKey))
                {
                    lstConfigValues = Caching.GetItem(ConfigConstants.AllConfigCacheKey) as List<ConfigValues>;
                    if (lstConfigValues != null && lstConfigValues.Count > 0)
                    {
                        var objValue = lstConfigValues.Find(s => s.ModuleName == objConfigSettings.ModuleName && s.SubModuleName == objConfigSettings.SubModuleName);
                        if (objValue != null && objValue.Keys != null && objValue.Keys.Count > 0)
                        {
                            // ConfigKey is matched exactly against the upper-cased request, so
                            // cached keys must already be upper case.
                            var objKey = objValue.Keys.Find(k => k.ConfigKey == objConfigSettings.ConfigKey);
                            if (objKey != null && !string.IsNullOrWhiteSpace(objKey.ConfigValue))
                            {
                                if (objKey.IsEncrypted == 1)
                                {
                                    value = EncrypDecrypt.Decrypt(objKey.ConfigValue, true);
                                }
                                else
                                {
                                    value = objKey.ConfigValue;
                                }


                            }
                        }
                    }
                    return 0;
                }


                // On a per-key miss, the database is queried and the first key with a matching
                // name across all returned rows is taken; its plain value is cached for later
                // calls.
                if (!Caching.IsCacheExists(key))
                {
                    ConfigManager objConfigManager = new ConfigManager();
                    objConfigManager.ConnectionString = ServerContext.ConfigManagerConnectionString;
                    IList<ConfigValues> lstReadValues;
                    // Get assigns lstReadValues even when it fails, so the search then runs on an
                    // empty or partial list.
                    ConfigClient.error = objConfigManager.Get(objConfigSettings, out lstReadValues);
                    objConfigKey = lstReadValues.SelectMany(v => v.Keys).FirstOrDefault(k => k.ConfigKey == objConfigSettings.ConfigKey);
                    if (objConfigKey != null)
                    {
                        objConfigSettings.ConfigValue = objConfigKey.ConfigValue;
                        objConfigSettings.IsEncrypted = objConfigKey.IsEncrypted;
                    }

                    // A key that the database does not hold leaves the value empty and is not
                    // cached; the code from ConfigManager.Get is returned.
                    if (!string.IsNullOrEmpty(objConfigSettings.ConfigValue))
                    {
                        if (objConfigSettings.IsEncrypted == 1)
                        {
                            value = EncrypDecrypt.Decrypt(objConfigSettings.ConfigValue, true);
                        }
                        else
                        {
                            value = objConfigSettings.ConfigValue;
                        }

                        Caching.AddCache(key, value);

                    }
                    return ConfigClient.error;
                }

                // A per-key hit returns 0 with the cached plain value; Convert.ToString turns a
                // null item into an empty string.
                value = Convert.ToString(Caching.GetItem(key));
                return 0;
            }
            catch (FileNotFoundException)
            {
                return ErrorConstants.DBSettingsFileNotFound;
            }
            catch (Exception)
            {
                return ErrorConstants.ConfigClientException;
            }
        }


        /// <summary>
        /// Reads only the full list cached under AllConfigCacheKey; without that list, or with no
        /// match, it returns 0 with Keys empty. On a match, Keys holds the key followed by its
        /// direct children, and each child carries its descendants in ChildKeys.
        /// </summary>
        public static long GetValue(string configkey, string moduleName, string subModuleName, out ConfigValues objConfigValues)
        {
            objConfigValues = new ConfigValues();
            objConfigValues.Keys = new List<ConfigKeys>();
            List<ConfigValues> lstConfigValues = null;

            try
            {
                if (string.IsNullOrWhiteSpace(configkey))
                    return ErrorConstants.ConfigKeyError;
                if (string.IsNullOrWhiteSpace(moduleName))
                    return ErrorConstants.ModuleNameError;
                if (string.IsNullOrWhiteSpace(subModuleName))
                    return ErrorConstants.SubModuleNameError;





                // The names and configkey are normalised before the cache search, as in the other
                // overload.
                objConfigValues.ModuleName = moduleName = moduleName.ToUpper().Trim();
                objConfigValues.SubModuleName = subModuleName = subModuleName.ToUpper().Trim();
                objConfigValues.CustomerId = ServerContext.CustomerId;
                if (Caching.IsCacheExists(ConfigConstants.AllConfigCacheKey))
                {
                    lstConfigValues = Caching.GetItem(ConfigConstants.AllConfigCacheKey) as List<ConfigValues>;
                    if (lstConfigValues != null && lstConfigValues.Count > 0)
                    {
                        var objValue = lstConfigValues.Find(s => s.ModuleName == moduleName && s.SubModuleName == subModuleName);
                        if (objValue != null && objValue.Keys != null && objValue.Keys.Count > 0)
                        {
                            // configkey is upper-cased and trimmed on every comparison, so a
                            // request for ' port' finds the cached key PORT.
                            var objKey = objValue.Keys.Find(k => k.ConfigKey == configkey.ToUpper().Trim());
                            if (objKey != null && !string.IsNullOrWhiteSpace(objKey.ConfigValue))
                            {
                                if (objKey.IsEncrypted == 1)
                                {
                                    // Decrypts the cached object in place and marks it plain, so a
                                    // second call does not decrypt the plaintext again.
                                    objKey.ConfigValue = EncrypDecrypt.Decrypt(objKey.ConfigValue, true);
                                    objKey.IsEncrypted = 0;

                                }
                                objConfigValues.Keys.Add(objKey);

                                // Direct children are found by ParentConfigKeyId. Deeper levels
                                // are searched in the list without them, so a direct child is
                                // never placed again below another child.
                                var childkeys = objValue.Keys.FindAll(k => k.ParentConfigKeyId == objKey.ConfigKeyId);
                                foreach (var child in childkeys)
                                {
                                    // The children are the cached objects themselves, so ChildKeys
                                    // is written into the cached list and is seen by later
                                    // callers.
                                    GetChildKeys(child, objValue.Keys.Except(childkeys).ToList());
                                    objConfigValues.Keys.Add(child);
                                }
                            }
                        }

                    }
                    return 0;
                }

                return 0;
            }

              catch (FileNotFoundException)
            {
                return ErrorConstants.DBSettingsFileNotFound;
            }

            catch (Exception)
            {
                return ErrorConstants.ConfigClientException;
            }
        }

        /// <summary>
        /// Sets key.ChildKeys to the entries whose ParentConfigKeyId equals its ConfigKeyId, then
        /// recurses into each of them with the list minus that level's children. Each level
        /// therefore passes a strictly smaller list, and a chain A, B, C ends when C finds no
        /// children. A key with no children keeps its ChildKeys unchanged.
        /// </summary>
        private static void GetChildKeys(ConfigKeys key, List<ConfigKeys> keys)      //Recursive call to get child keys
        {
            if (keys == null)
                return;
            var childKeys = keys.FindAll(k => k.ParentConfigKeyId == key.ConfigKeyId);

            if (childKeys == null)
                return;
            if (childKeys.Count == 0)
                return;
            key.ChildKeys = new List<ConfigKeys>();
            key.ChildKeys.AddRange(childKeys);

            foreach (var child in childKeys)
            {
                GetChildKeys(child, keys.Except(childKeys).ToList());
            }
        }

        #endregion

        #region Transform Methods

        /// <summary>
        /// Builds one DatabaseObject per top-level key, skipping INSTRUMENTATIONDATABASE and
        /// SECONDARYREADABLEDATABASE. DisplayName defaults to the key name and Type to Other, and
        /// child keys named DISPLAYNAME, TYPE and PRIMARY override those fields. configObject gets
        /// the list before any checks, so a null config or empty Keys yields an empty list; the
        /// return is always 0.
        /// </summary>
        private static long TransformDatabases(ConfigValues config, out object configObject)
        {
            DatabaseObject dataBaseConfig = null;
            IList<DatabaseObject> dataBaseConfigValues = new List<DatabaseObject>();
            configObject = dataBaseConfigValues;
            if (config != null)
            {
                if (config.Keys != null && config.Keys.Count > 0)
                {
                    var keys = config.Keys.FindAll(k => k.ParentConfigKeyId == 0 && k.ConfigKey != "INSTRUMENTATIONDATABASE" && k.ConfigKey != "SECONDARYREADABLEDATABASE");
                    foreach (var key in keys)
                    {
                        dataBaseConfig = new DatabaseObject();
                        dataBaseConfig.ConfigKey = key.ConfigKey;
                        dataBaseConfig.ConfigValue = key.ConfigValue;
                        dataBaseConfig.DisplayName = key.ConfigKey;
                        dataBaseConfig.Type = DatabaseType.Other;

                        var childkeys = config.Keys.FindAll(k => k.ParentConfigKeyId == key.ConfigKeyId);
                        if (childkeys != null && childkeys.Count > 0)
                        {
                            // Primary stays false until a PRIMARY child holds exactly '1'; other
                            // values, such as '0' or 'true', leave it as it is.
                            dataBaseConfig.Primary = false;
                            foreach (var childkey in childkeys)
                            {
                                switch (childkey.ConfigKey)
                                {
                                    case "DISPLAYNAME":
                                        if (!String.IsNullOrEmpty(childkey.ConfigValue))
                                            dataBaseConfig.DisplayName = childkey.ConfigValue;
                                        break;

                                    case "TYPE":
                                        if (!String.IsNullOrEmpty(childkey.ConfigValue))
                                            dataBaseConfig.Type = (DatabaseType)Enum.Parse(typeof(DatabaseType), childkey.ConfigValue);
                                        break;

                                    case "PRIMARY":
                                        bool Primary;
                                        if (!String.IsNullOrEmpty(childkey.ConfigValue))
                                            Primary = childkey.ConfigValue == "1";
                                        else
                                            Primary = false;

                                        if (Primary)
                                            dataBaseConfig.Primary = true;
                                        break;

                                    default:
                                        // Child keys with other names are ignored.
                                        continue;
                                }

                            }
                        }

                        dataBaseConfigValues.Add(dataBaseConfig);
                    }

                    configObject = dataBaseConfigValues;
                }
            }
            return 0;
        }

        #endregion

        /// <summary>
        /// Always returns 0; configObject stays null for any type other than DataBases.
        /// </summary>
        public static long Transform(ConfigValues config, ConfigType configType, out object configObject)
        {
            configObject = null;
            switch (configType)
            {

                case ConfigType.DataBases:
                    {
                        TransformDatabases(config, out configObject);
                        break;
                    }
                default:
                    break;
            }

            return 0;
        }
    }
}
