/*
 * Names of database setting keys that the program reads and writes through
 * DataManager.GetDatabaseSettingsForKey and WriteDatabaseSettingValueToKey.
 */
namespace DorneRix.Ralvotro.Engine.Data
{
    public static class DatabaseSettingKeys
    {
        /// <summary>
        /// One setting per database the program manages.
        /// </summary>
        public const string ManagedDatabase = "ManagedDatabase";

        /// <summary>
        /// "TRUE" while the program runs in test mode.
        /// </summary>
        public const string IsInTestMode = "IsInTestMode";
    }
}
