/*
 * Checks the layout of DBSettings.xml and builds the customer's database list from configuration
 * keys. ValidateDBSetting loads the XML, checks for a Databases root, a non-blank Connectionstring
 * element and a non-blank PracticeCode attribute, and returns the first failure as a message.
 * LoadDatabases stores the customer in ServerContext and ApplicationContexts, which
 * ConfigClient.GetValues then reads, and maps each returned key to a DatabaseObject.
 * IsSameConnectionString compares the config manager connection string with the primary repository
 * entries, key by key.
 */
using IconFinder.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace IconFinder.DatabaseReader
{
    public class DBSettings
    {
        private const string DBSettingFileDoesNotExist = "The DBSettings.xml file is not exists. Please contact System Administrator.";

        private const string DBSettingFileIsNotCorrect = "The database configuration in DBSettings.xml file is not correct. Please contact System Administrator.";

        private const string ConnectionStringDoesNotExistsinDBSetting = "The connection string does not exists in DBSettings.xml file . Please contact System Administrator.";

        private const string PracticeCodeDoesNotExistsinDBSetting = "The practice code does not exists in DBSettings.xml file . Please contact System Administrator.";




        /// <summary>
        /// The root element must be named Databases, because XDocument.Element matches only the
        /// root. The checks stop at the first failure, so only one message is returned.
        /// </summary>
        public static bool ValidateDBSetting(bool showErrMsg, string filePath, out string errorMessage)
        {
            errorMessage = string.Empty;
         

            // A missing file or malformed XML returns false with the file message; showErrMsg is
            // not read.
            XDocument xmlDoc;
            try
            {
                xmlDoc = XDocument.Load(filePath);
            }
            catch (Exception)
            {
                errorMessage = DBSettingFileDoesNotExist;
                return false;
            }
            XElement databases = xmlDoc.Element("Databases");

            if (databases == null)
            {
                errorMessage = DBSettingFileIsNotCorrect;
                return false;
            }

            // Only the text of the first Connectionstring element is tested; an absent element
            // gives an empty sequence and the connection-string message.
            var connectionString = databases.Elements("Connectionstring");
            if (connectionString == null ||
                connectionString.Count() == 0 ||
                string.IsNullOrWhiteSpace(connectionString.First().Value))
            {
                errorMessage = ConnectionStringDoesNotExistsinDBSetting;
                return false;
            }

            // PracticeCode is read as an attribute of the root, not as a child element; if it is
            // missing or blank, the practice-code message is returned.
            var practiceCode = databases.Attributes("PracticeCode");
            if (practiceCode == null ||
                practiceCode.Count() == 0 ||
                string.IsNullOrWhiteSpace(practiceCode.First().Value))
            {
                errorMessage = PracticeCodeDoesNotExistsinDBSetting;
                return false;
            }

            return true;
        }

        public static long LoadDatabases(long CustomerCode, out List<DatabaseObject> dataBaseConfigValues, out string errorMessage)
        {

            dataBaseConfigValues = null;
            errorMessage = string.Empty;
            return GetDatabasesByCustomer(CustomerCode, out dataBaseConfigValues, out errorMessage);
        }

        private static long GetDatabasesByCustomer(long CustomerCode, out List<DatabaseObject> dataBaseConfigValues, out string errorMessage)
        {
            long error = 0;
            errorMessage = string.Empty;
             // Sets shared static context before the lookup. ConfigClient.GetValues reads
             // ServerContext.CustomerId, and the value stays set for later calls, even when it is
             // 0 or less.
             ServerContext.CustomerId = CustomerCode;
             ApplicationContexts.CustomerId = CustomerCode;

            IList<ConfigValues> configValues = null;
            DatabaseObject dataBaseConfig = null;
            dataBaseConfigValues = new List<DatabaseObject>();
            // A code of 0 or less skips the lookup and returns 1, with a message built from
            // ApplicationContexts.CustomerCode.
            if (ApplicationContexts.CustomerId > 0)
            {
                // A non-zero code from GetValues is returned, but the loop still maps whatever
                // list came back, which may be empty or partial.
                error = ConfigClient.GetValues("DATABASES", "NA", out configValues);

                for (int i = 0; i < configValues.Count; i++)
                {

                    // Unlike TransformDatabases, keys are not limited to ParentConfigKeyId 0; only
                    // the two named keys are dropped.
                    var keys = configValues[i].Keys.FindAll(k => k.ConfigKey != "INSTRUMENTATIONDATABASE" && k.ConfigKey != "SECONDARYREADABLEDATABASE");
                    foreach (var key in keys)
                    { 
                        dataBaseConfig = new DatabaseObject();
                        dataBaseConfig.ConfigKey = key.ConfigKey;
                        dataBaseConfig.ConfigValue = key.ConfigValue;
                        dataBaseConfig.DisplayName = key.ConfigKey;
                        dataBaseConfig.Type = DatabaseType.Other;

                        // Primary comes from the self-link that ConfigManager sets. Key ID 7 with
                        // a Primary child gets ParentConfigKeyId 7, so this search finds the key
                        // itself and sets Primary; with no such child the link is 0 and Primary
                        // stays false. Type is left as Other.
                        var childkeys = configValues[i].Keys.FindAll(k => k.ParentConfigKeyId == key.ConfigKeyId);
                        if (childkeys != null && childkeys.Count > 0)
                        {
                            dataBaseConfig.Primary = true;
                        }

                        dataBaseConfigValues.Add(dataBaseConfig);
                    }

                }
            }
            else
            {
                errorMessage = "Practice does not exists with code as " + ApplicationContexts.CustomerCode;
                error = 1;
            }
           
            return error;
        }

        /// <summary>
        /// Returns true when some primary Repository entry's connection string matches
        /// ServerContext.ConfigManagerConnectionString. Every key in the entry's string must appear
        /// in the config manager string with the same value, while extra keys there are ignored.
        /// Key names and values compare case-insensitively, except Password values, which must
        /// match exactly.
        /// </summary>
        private static bool IsSameConnectionString(IList<DatabaseObject> objConfigClients)
        {
            bool isConnSame = true;
            var dicConnString = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            StringBuilder sbVal = new StringBuilder();
            if (string.IsNullOrEmpty(ServerContext.ConfigManagerConnectionString))
                return false;
            else if (objConfigClients.Count == 0)
                return false;
            var configConnKeys = ServerContext.ConfigManagerConnectionString.Split(';');
            // String.Split always returns at least one element, so this Length == 0 check never
            // fires.
            if (configConnKeys.Length == 0)
                return false;
            else
            {
                dicConnString = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                var primaryConfiguredDatabaseConnString = from objDatabase in objConfigClients
                                                          where objDatabase.Type == DatabaseType.Repository && objDatabase.Primary
                                                          select objDatabase;
                if (primaryConfiguredDatabaseConnString == null || primaryConfiguredDatabaseConnString.Count() == 0)
                {
                    return false;
                }
                else
                {
                    foreach (var item in primaryConfiguredDatabaseConnString)
                    {

                        dicConnString = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        isConnSame = true;
                        sbVal.Clear();
                        var configKeys = item.ConfigValue.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                        if (configKeys.Length == 0)
                        {
                            return false;
                        }
                        foreach (var value in configConnKeys)
                        {
                            // Only parts that split into exactly two pieces are kept, so a value
                            // that itself contains '=' is left out of the dictionary.
                            var keyVal = value.Split('=');
                            if (keyVal.Length == 2)
                            {
                                if (keyVal[0].ToLower() == "password")
                                    sbVal.Append(keyVal[1]);
                                else
                                    sbVal.Append(keyVal[1].ToLower());

                                dicConnString.Add(keyVal[0].ToLower(), sbVal.ToString());
                                sbVal.Clear();
                            }
                        }

                        sbVal.Clear();

                        foreach (var value in configKeys)
                        {
                            var keyVal = value.Split('=');
                            if (keyVal[0].ToLower() == "password")
                                sbVal.Append(keyVal[1]);
                            else
                                sbVal.Append(keyVal[1].ToLower());

                            // Example: config manager 'Server=A;Password=X;Timeout=30' matches the
                            // entry 'server=a;password=X', but not 'server=a;password=x', because
                            // the password case differs.
                            if (!dicConnString.ContainsKey(keyVal[0].ToLower()) || dicConnString[keyVal[0].ToLower()] != sbVal.ToString())
                            {
                                isConnSame = false;
                                break;
                            }

                            sbVal.Clear();
                        }
                        // The first matching entry ends the search; otherwise the result for the
                        // last entry checked is returned.
                        if (isConnSame)
                        {
                            break;
                        }
                    }
                    return isConnSame;
                }
               

            }



        }
    }
}
