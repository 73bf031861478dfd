/*
 * Checks DBSettings.ValidateDBSetting and ConfigClient's lookups without a database. The
 * validation cases read files written to the temp folder. The ConfigClient tests give it a
 * ConfigValues list directly, either through the cache or as an argument to Transform. The
 * assembly attribute below turns off parallel runs across all test classes, so tests that set
 * shared static state, such as this cache entry or GlobalVariables, don't run at the same time.
 */
using IconFinder.DatabaseReader;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IconFinder.Tests
{
    public class LibraryTests
    {
        [Fact]
        public void ValidateDBSetting_AcceptsTheShippedFile()
        {
            string strErrorMessage;
            Assert.True(DBSettings.ValidateDBSetting(true, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DBSettings.xml"), out strErrorMessage));
            // A valid file gives an empty message, not null.
            Assert.Empty(strErrorMessage);
        }

        /// <summary>
        /// The cases in order: text that is not well-formed XML gets the missing-file message, a
        /// root other than Databases gets the configuration message, a blank connection string gets
        /// the connection string message, and a missing PracticeCode gets the practice code
        /// message.
        /// </summary>
        [Theory]
        [InlineData("<Databases", "The DBSettings.xml file is not exists. Please contact System Administrator.")]
        [InlineData("<Settings PracticeCode='1'><Connectionstring>Data Source=a</Connectionstring></Settings>", "The database configuration in DBSettings.xml file is not correct. Please contact System Administrator.")]
        [InlineData("<Databases PracticeCode='1'><Connectionstring> </Connectionstring></Databases>", "The connection string does not exists in DBSettings.xml file . Please contact System Administrator.")]
        [InlineData("<Databases><Connectionstring>Data Source=a</Connectionstring></Databases>", "The practice code does not exists in DBSettings.xml file . Please contact System Administrator.")]
        public void ValidateDBSetting_NamesTheMissingPiece(string strXml, string strExpected)
        {
            string strPath = Path.GetTempFileName();
            File.WriteAllText(strPath, strXml);
            string strErrorMessage;
            Assert.False(DBSettings.ValidateDBSetting(true, strPath, out strErrorMessage));
            Assert.Equal(strExpected, strErrorMessage);
        }

        [Fact]
        public void GetValue_ReadsTheCachedConfigList()
        {
            // "O1Ow…" is "Report Server" encrypted under App.config's SecurityKey.
            ConfigValues objConfigValues = new ConfigValues
            {
                ModuleName = "REPORTS",
                SubModuleName = "NA",
                Keys = new List<ConfigKeys>
                {
                    new ConfigKeys { ConfigKeyId = 1, ConfigKey = "SERVER", ConfigValue = "O1OwXw4VPScPcKHRzCe71A==", IsEncrypted = 1 },
                    new ConfigKeys { ConfigKeyId = 2, ConfigKey = "TIMEOUT", ConfigValue = "30" },
                    new ConfigKeys { ConfigKeyId = 3, ConfigKey = "FOLDER", ConfigValue = "Outbox", ParentConfigKeyId = 1 },
                    new ConfigKeys { ConfigKeyId = 4, ConfigKey = "SUBFOLDER", ConfigValue = "Sent", ParentConfigKeyId = 3 },
                }
            };
            // Seeding the all-config cache entry makes ConfigClient read this list; the finally
            // block removes it so later tests don't see it.
            Caching.AddCache(ConfigConstants.AllConfigCacheKey, new List<ConfigValues> { objConfigValues });
            try
            {
                string strValue;
                // Key, module and submodule match in any case, and IsEncrypted = 1 makes the
                // stored Base64 come back decrypted.
                Assert.Equal(0, ConfigClient.GetValue("server", out strValue, "reports", "na"));
                Assert.Equal("Report Server", strValue);

                int intValue;
                // The int overload parses 30 from the stored text.
                Assert.Equal(0, ConfigClient.GetValue("TIMEOUT", "Reports", "NA", out intValue));
                Assert.Equal(30, intValue);

                ConfigValues objValues;
                Assert.Equal(0, ConfigClient.GetValue("SERVER", "Reports", "NA", out objValues));
                // SERVER comes with its direct child FOLDER at the top level, while FOLDER's child
                // SUBFOLDER is nested in FOLDER's ChildKeys; TIMEOUT is left out because it is not
                // related to SERVER.
                Assert.Equal(new[] { "SERVER", "FOLDER" }, objValues.Keys.Select(k => k.ConfigKey));
                Assert.Equal("Report Server", objValues.Keys[0].ConfigValue);
                Assert.Equal("SUBFOLDER", objValues.Keys[1].ChildKeys.Single().ConfigKey);

                // A second read of the same cached list must still give the plaintext, not a
                // decryption of a value that is already decrypted.
                Assert.Equal(0, ConfigClient.GetValue("SERVER", "Reports", "NA", out objValues));
                Assert.Equal("Report Server", objValues.Keys[0].ConfigValue);
            }
            finally
            {
                Caching.RemoveCache(ConfigConstants.AllConfigCacheKey);
            }
        }

        [Fact]
        public void Transform_ReadsDisplayNameTypeAndPrimaryChildren()
        {
            ConfigValues objConfigValues = new ConfigValues
            {
                Keys = new List<ConfigKeys>
                {
                    new ConfigKeys { ConfigKeyId = 1, ConfigKey = "MAIN", ConfigValue = "Data Source=main" },
                    new ConfigKeys { ConfigKeyId = 2, ConfigKey = "DISPLAYNAME", ConfigValue = "Main practice", ParentConfigKeyId = 1 },
                    new ConfigKeys { ConfigKeyId = 3, ConfigKey = "TYPE", ConfigValue = "Repository", ParentConfigKeyId = 1 },
                    new ConfigKeys { ConfigKeyId = 4, ConfigKey = "PRIMARY", ConfigValue = "1", ParentConfigKeyId = 1 },
                    new ConfigKeys { ConfigKeyId = 5, ConfigKey = "ARCHIVE", ConfigValue = "Data Source=archive" },
                    new ConfigKeys { ConfigKeyId = 6, ConfigKey = "INSTRUMENTATIONDATABASE", ConfigValue = "Data Source=instrumentation" },
                    new ConfigKeys { ConfigKeyId = 7, ConfigKey = "PRIMARY", ConfigValue = "0", ParentConfigKeyId = 5 },
                }
            };
            object objDatabases;
            // Each key without a parent becomes a DatabaseObject in list order, except
            // INSTRUMENTATIONDATABASE; the DISPLAYNAME, TYPE and PRIMARY children fill in its
            // properties.
            Assert.Equal(0, ConfigClient.Transform(objConfigValues, ConfigType.DataBases, out objDatabases));

            List<DatabaseObject> lstDatabases = ((IList<DatabaseObject>)objDatabases).ToList();
            Assert.Equal(new[] { "MAIN", "ARCHIVE" }, lstDatabases.Select(d => d.ConfigKey));
            DatabaseObject objMain = lstDatabases.Single(d => d.ConfigKey == "MAIN");
            Assert.Equal("Main practice", objMain.DisplayName);
            Assert.Equal(DatabaseType.Repository, objMain.Type);
            Assert.True(objMain.Primary);
            DatabaseObject objArchive = lstDatabases.Single(d => d.ConfigKey == "ARCHIVE");
            // With no DISPLAYNAME child the key itself is the display name, and with no TYPE child
            // the type is Other.
            Assert.Equal("ARCHIVE", objArchive.DisplayName);
            Assert.Equal(DatabaseType.Other, objArchive.Type);
            // PRIMARY "0" gives false, where "1" gives true.
            Assert.False(objArchive.Primary);
            Assert.DoesNotContain(lstDatabases, d => d.ConfigKey == "INSTRUMENTATIONDATABASE");
        }
    }
}
