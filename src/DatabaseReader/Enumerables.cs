/*
 * Numbered enumerations naming kinds of database and kinds of configuration entry; explicit values
 * fix each member's integer.
 */
using System.Data.Entity;

namespace IconFinder.DatabaseReader
{
    public enum DatabaseType
    {
        Production = 0,
        Training = 1,
        Archive = 2,
        Instrumentation = 3,
        AlwaysOnSecondaryDatabase = 4,
        Other = 5,
        Repository = 6
    }
    public enum ConfigType
    {
        DataBases = 0,
        Reports = 1,
        WebAPIs = 2,
    }
}
