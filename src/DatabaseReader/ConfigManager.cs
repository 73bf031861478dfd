/*
 * Loads the active, encrypted database entries of one customer from SQL Server. Get opens a
 * connection with ConnectionString, binds only CustomerId from the passed settings and turns each
 * result row into its own ConfigValues holding one ConfigKeys, whose module names stay null. Any
 * exception is caught and reported as ErrorConstants.ConfigManagerException.
 */
using IconFinder.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace IconFinder.DatabaseReader
{
    public class ConfigManager
    {
        public string ConnectionString { get; set; }

        public long Get(ConfigSettings objConfigSettings, out IList<ConfigValues> objConfigValuesList)
        {
            objConfigValuesList = new List<ConfigValues>();
            ConfigKeys objConfigKey = null;
            // Selects CONFIGKEY rows of the active DATABASES module for app type Windows and the
            // given customer, keeping only encrypted, non-empty values. The parentid column equals
            // the row's own ID when the row has a child key named Primary, and is NULL otherwise.
            var sqlString = " SELECT \r\n\t\t\t V.ID,\r\n\t\t\t V.[CONFIGKEY],    \r\n             V.[CONFIGVALUE],    \r\n             V.[ISENCRYPTED], \r\n             (select parentid from configkey where parentid=v.id and configkey = 'Primary') as parentid    \r\n      FROM   [dbo].[CONFIGKEY] V    \r\n             INNER JOIN [dbo].[CONFIG] M    \r\n                     ON V.[CONFIGID] = M.[ID]    \r\n      WHERE  M.[MODULENAME] = 'DATABASES'    \r\n             AND M.[APPTYPE] = 'Windows'    \r\n             AND M.[ISACTIVE] = 1    \r\n             AND V.[ISACTIVE] = 1    \r\n\t\t\t AND M.[CUSTOMERID] = @CustomerId    \r\n\t\t\t AND V.[IsEncrypted]   = 1\r\n\t\t\t AND V.[ConfigValue]   <> ''";

            try
            {
                using (SqlConnection con = new SqlConnection())
                {
                    if (con.State == ConnectionState.Closed)
                    {
                        con.ConnectionString = ConnectionString;
                        con.Open();
                    }
                    SqlCommand cmd = new SqlCommand
                    {
                        Connection = con,
                        CommandType = CommandType.Text,
                        CommandText = sqlString
                    };
                    cmd.Parameters.AddWithValue("@CustomerId", objConfigSettings.CustomerId);
                    using (IDataReader dataReader = cmd.ExecuteReader())
                    {
                        int indexconfigKey = dataReader.GetOrdinal("ConfigKey");
                        int indexconfigValue = dataReader.GetOrdinal("ConfigValue");
                        int indexIsEncrypted = dataReader.GetOrdinal("IsEncrypted");
                        int indexId = dataReader.GetOrdinal("ID");
                        int indexParentId = dataReader.GetOrdinal("ParentId");

                        while (dataReader.Read())
                        {
                            ConfigValues objConfigValue = new ConfigValues();
                            objConfigValue.Keys = new List<ConfigKeys>();
                            objConfigKey = new ConfigKeys();

                            objConfigKey.ConfigKeyId = dataReader.GetInt64(indexId);
                            objConfigKey.ConfigKey = dataReader.GetString(indexconfigKey);
                            objConfigKey.ConfigValue = dataReader.GetString(indexconfigValue);
                            // GetInt16 needs a 16-bit column; any other type throws and ends up in
                            // the catch.
                            objConfigKey.IsEncrypted = dataReader.GetInt16(indexIsEncrypted);
                            // NULL becomes 0. A non-null value is the row's own ID, so a key with
                            // a Primary child points at itself, which GetDatabasesByCustomer reads
                            // as primary.
                            objConfigKey.ParentConfigKeyId = dataReader.IsDBNull(indexParentId) ? 0 : dataReader.GetInt64(indexParentId);

                            objConfigValue.Keys.Add(objConfigKey);
                            objConfigValuesList.Add(objConfigValue);
                        }
                    }
                }
                return 0;
            }
            catch (Exception)
            {
                // The out list keeps any rows that were read before the failure.
                return ErrorConstants.ConfigManagerException;
            }
        }
    }
}
