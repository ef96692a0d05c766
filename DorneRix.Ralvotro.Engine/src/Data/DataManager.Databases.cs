/*
 * Keeps the engine's in-memory database settings and switches, creates and loads the active
 * database. Settings live in the databaseSettings list and are matched on Key without regard to
 * case; most writers only set databaseSettingsChanged, while EnsureAllDbSettingsPresent and
 * PopulateDbSettingsFromDefault call SaveDatabaseSettings themselves. SwitchActiveDatabase sets
 * the order: close connections, reset the dictionaries and search indexes, mark the setting
 * active, notify the callback, reload references and relations, then rebuild the search index if
 * no serialized index files exist. The class also keeps a capped list of recent info objects and
 * appends deleted content ids to a binary file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.WCFSharedContracts;
using Microsoft.Win32;
using DorneRix.Ralvotro.Engine.SearchIndexes;
using DorneRix.Ralvotro.CommonOperationsAndControls;
using System.Data.SqlClient;
using DorneRix.Ralvotro.Engine.Data.FileSystem;

namespace DorneRix.Ralvotro.Engine.Data
{
    public sealed partial class DataManager
    {
        #region Settings
        /// <summary>
        /// Adds any default setting whose (Key, SecondaryKey) pair, compared in upper case, is
        /// missing from databaseSettings, then saves once. An empty list is left as it is;
        /// PopulateDbSettingsFromDefault is the method that fills a list from nothing.
        /// </summary>
        private void EnsureAllDbSettingsPresent()
        {
            bool dbNeedsSave = false;
            if (databaseSettings.Count > 0)
            {
                // Maps each upper-cased Key to every upper-cased SecondaryKey seen under it. A
                // repeated pair adds a duplicate entry to the list, which does not change the
                // lookup below. The capacity of 50 only sets the starting size.
                Dictionary<string, List<string>> distinctSettings = new Dictionary<string, List<string>>(50);


                foreach (DatabaseSetting dbSetting in databaseSettings)
                {

                    List<string> distinctSettingValues = null;
                    if (distinctSettings.TryGetValue(dbSetting.Key.ToUpperInvariant(), out distinctSettingValues) == false)
                    {
                        distinctSettingValues = new List<string>();
                        distinctSettingValues.Add(dbSetting.SecondaryKey.ToUpperInvariant());
                        distinctSettings.Add(dbSetting.Key.ToUpperInvariant(), distinctSettingValues);
                    }
                    else
                    {
                        distinctSettingValues.Add(dbSetting.SecondaryKey.ToUpperInvariant());
                    }

                }

                List<string> distinctSettingsVar = null;
                // Example: existing settings (A, X); defaults (A, X), (A, Y), (B, Z). (A, X) is
                // found, (A, Y) fails the inner scan and (B, Z) fails the key lookup, so both of
                // those are added.
                foreach (DatabaseSetting item in defaultDbSettings)
                {

                    distinctSettingsVar = null;
                    if (distinctSettings.TryGetValue(item.Key.ToUpperInvariant(), out distinctSettingsVar))
                    {
                        bool foundEqualItems = false;
                        foreach (string value in distinctSettingsVar)
                        {
                            if (value == item.SecondaryKey.ToUpperInvariant())
                            {
                                foundEqualItems = true;
                                break;
                            }
                        }

                        if (foundEqualItems == false)
                        {
                            // A new object is built so the live list does not share instances with
                            // defaultDbSettings, and later edits to Value or IsActive leave the
                            // defaults untouched.
                            DatabaseSetting dbSetting = new DatabaseSetting(item.Key, item.SecondaryKey, item.Value, item.ValueAlias, item.IsActive, item.IsPrimary); ;
                            databaseSettings.Add(dbSetting);
                            dbNeedsSave = true;
                        }

                    }
                    else
                    {
                        DatabaseSetting dbSetting = new DatabaseSetting(item.Key, item.SecondaryKey, item.Value, item.ValueAlias, item.IsActive, item.IsPrimary); ;
                        databaseSettings.Add(dbSetting);
                        dbNeedsSave = true;
                    }

                }

                // The save is deferred to here so several additions cost one save.
                if (dbNeedsSave)
                {
                    SaveDatabaseSettings();
                }
            }
        }

        /// <summary>
        /// Throws away every current setting and replaces the list with fresh copies of all
        /// defaults, then saves straight away.
        /// </summary>
        public void PopulateDbSettingsFromDefault()
        {
            databaseSettings = new List<DatabaseSetting>(66);
            DatabaseSetting dbSet = null;
            foreach (DatabaseSetting defaultSetting in defaultDbSettings)
            {
                dbSet = new DatabaseSetting(defaultSetting.Key, defaultSetting.SecondaryKey,
                    defaultSetting.Value, defaultSetting.ValueAlias, defaultSetting.IsActive, defaultSetting.IsPrimary);
                databaseSettings.Add(dbSet);
            }
            SaveDatabaseSettings();
        }
        #endregion Settings

        #region Shared Database Methods

        public void SwitchActiveDatabase(string dbName)
        {
            //Need to switch in memory dictionaries and db lookups. 
            //First, close all connections we are currently tracking, then
            //clear all in-memory dictionaries.
            CloseAllConnections();

            //Initialize new info object dictionaries
            InitializeInMemoryDictionaries();
            // The search indexes are reset before the settings change so nothing from the old
            // database stays indexed while the new one loads.
            SearchIndexManager.InitializeSearchIndexes(false, false);

            //Mark the specified connection as active in the settings, inactivate the others.
            SetDatabaseAsActiveInSettings(dbName);

            // The callback is optional and gets the new name before the data is reloaded.
            if (SetActiveDatabaseNameCallback != null)
            {
                SetActiveDatabaseNameCallback(dbName);
            }
            //Reload all objects
            LoadAllInfoObjectsIntoMemory();

            //If there are no index files existing
            if (SearchIndexManager.GetSerializedSearchIndexFilesExist() == false)
            {
                // Rebuilding from memory needs LoadAllInfoObjectsIntoMemory to have run first,
                // because the in-memory dictionaries are the source.
                SearchIndexManager.AddInMemoryDataToSearchIndex();
            }
        }

        /// <summary>
        /// Builds the final name as "Akin_" + user name without spaces or dots + "_" + normalized
        /// name, e.g. user "Jo Smith" and "my db" give "Akin_JoSmith_MyDb". Name and existence
        /// problems return a result with only Message set; Succeeded becomes true only after
        /// deployment and the settings update, and any exception on the way is caught into Message
        /// and ErrorDetail.
        /// </summary>
        public DatabaseOperationResult CreateNewDatabase(string newDbName)
        {
            DatabaseOperationResult result = new DatabaseOperationResult();

            newDbName = NormalizeDatabaseName(newDbName);

            newDbName = "Akin_" + Environment.UserName.Replace(" ", string.Empty).Replace(".", string.Empty) + "_" + newDbName;

            // SQL Server identifiers are limited to 128 characters, so the check applies to the
            // full prefixed name and not to the caller's input.
            if (newDbName.Length > 128)
            {
                result.Message = "The name " + newDbName + " was too long. It must be less than 128 characters in length.";
                return result;
            }

            bool dbNameExistsOnServer = CheckIfDatabaseExistsOnSqlServerInstance(newDbName);
            // The .mdf path is built from the system folder and an AkinTestContent subfolder; a
            // file already there blocks creation even when the server has no such database.
            string pathToMdf = Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\AkinTestContent\\" + newDbName + ".mdf";

            try
            {
                bool dbNameFileExistsInDataSqlDir = System.IO.File.Exists(pathToMdf);

                // Both causes can be reported together; the server message ends in CRLF so the
                // file message starts on a new line.
                if (dbNameExistsOnServer || dbNameFileExistsInDataSqlDir)
                {
                    if (dbNameExistsOnServer)
                    {
                        result.Message = "A database named " + newDbName + " exists already on the Sql Server instance.\r\n";
                    }
                    if (dbNameFileExistsInDataSqlDir)
                    {
                        result.Message += "A database file with that name already exists in " + pathToMdf;
                    }
                    return result;
                }
                //Need to create & run a sql file to create the database:
                CreateNewDatabaseDeploySqlFile(newDbName);

                DeployAkinDatabase(newDbName);

                //Change setting
                DatabaseSetting dbSetting = new DatabaseSetting();
                // Only Key, Value and IsActive are set. Every managed database is inactivated
                // first so that only the new one ends up active. With a null previous value the
                // lookup uses Key plus the new name, so a new name is normally appended to the
                // list.
                dbSetting.Key = ManagedDbSettingKey;
                dbSetting.Value = newDbName;
                dbSetting.IsActive = true;
                InactivateAllDatabasesInSettings();
                WriteDatabaseSettingForSpecificValue(dbSetting, null);

                result.Succeeded = true;
            }
            catch (Exception ex)
            {
                result.Message = "An error occured. " + ex.Message;
                result.ErrorDetail = ex.StackTrace.ToString();
            }

            return result;

        }

        public DatabaseOperationResult DeleteDatabase(string dbName)
        {
            DatabaseOperationResult result = new DatabaseOperationResult();

            return result;
        }

        /// <summary>
        /// The name arrives already normalized from CreateNewDatabase; normalizing again leaves a
        /// name like "Akin_JoSmith_MyDb" unchanged, because underscores are kept and the letters
        /// after them are already upper case.
        /// </summary>
        private void CreateNewDatabaseDeploySqlFile(string newDbName)
        {
            newDbName = NormalizeDatabaseName(newDbName);

            //Read the contents of the sql template for deploying the Akin default database
            string sqlContents = string.Empty;
            // The template is read from the current directory, from a file named after
            // GlobalsAkin.DefaultUserDatabaseName with a .sql extension.
            sqlContents = FileOperations.ReadAllTextFromFile(Environment.CurrentDirectory + "\\" + GlobalsAkin.DefaultUserDatabaseName + ".sql");

            //Replace the default db name with the new db name param:
            sqlContents = sqlContents.Replace("AkinDb", newDbName);


            // Any earlier script with the same name in the current directory is overwritten.
            FileOperations.OverwriteTextFile(Environment.CurrentDirectory + "\\" + newDbName + ".sql", sqlContents);
        }

        /// <summary>
        /// Starts every lookup structure empty, with InitialInfoObjDictSize as the starting
        /// capacity of the three dictionaries.
        /// </summary>
        private void InitializeInMemoryDictionaries()
        {
            populatedParentRelationContextPaths = new HashSet<string>();
            dataRefsByIdDict = new Dictionary<uint, DataReference>(InitialInfoObjDictSize);
            dataRefsByNameOrPathDict = new Dictionary<AkinString, DataReference>(InitialInfoObjDictSize);
            relationsByParentContextIdDict = new Dictionary<uint, ICollection<Relation>>(InitialInfoObjDictSize);
        }
        

        private void InitializeManagedConnections()
        {
        }

        /// <summary>
        /// Closes each tracked connection and marks it Closed, then SqlConnection.ClearAllPools
        /// empties the ADO.NET pools so a pooled physical connection to the old database is not
        /// reused. A new empty list replaces the tracked set.
        /// </summary>
        private void CloseAllConnections()
        {
            lock (connectionPool)
            {
                foreach (ManagedConnection conn in connectionPool)
                {
                    conn.Connection.Close();
                    conn.State = ConnectionUsageStates.Closed;
                }
                SqlConnection.ClearAllPools();
                connectionPool = new List<ManagedConnection>(5);
            }
        }


        #endregion Shared Database Methods

        #region Load Data Methods
        /// <summary>
        /// Loads all info objects into routing dictionaries to facilitate search operations. 
        /// </summary>
        public void LoadAllInfoObjectsIntoMemory()
        {
            //Starting time 
            long beforeTicks = DateTime.Now.Ticks;

            //Bool used to indicate to GUI layer to use different logic (namely not throw lots of big exception dialogs.)
            loadingData = true;

            // The dictionaries are dropped before deserialization so none of the old data
            // references stay in them.
            dataRefsByIdDict = null;
            dataRefsByNameOrPathDict = null;
            relationsByParentContextIdDict = null;

            List<InfoObjectRalvotro> allInfoObjects = new List<InfoObjectRalvotro>(100);

            // Entry ids and relations load only when every data reference was read, because
            // LoadOutlookEntryIdDict walks dataRefsByIdDict.Values.
            bool allDataReferencesRead = DeserializeInfoObjectDataReferencesToDictionaries();

            if (allDataReferencesRead)
            {
                //Load list of Outlook Entry Ids:
                LoadOutlookEntryIdDict();
                DeserializeRelationsToDictionaries();
            }

            long afterTicks = DateTime.Now.Ticks;

            // Ticks are 100 ns units, so 25,000,000 elapsed ticks is 2.5 seconds.
            long elapsed = afterTicks - beforeTicks;

            TimeTransformsForForms.TimeFromTicks(elapsed);

            loadingData = false;
        }

        /// <summary>
        /// Builds a map from each non-empty entry id to its InfoObjectId, reusing and clearing any
        /// existing dictionary. When two data references share an entry id, the first one
        /// enumerated is kept: TryGetValue guards Add, which would throw on a duplicate key.
        /// </summary>
        private void LoadOutlookEntryIdDict()
        {
            if (outlookEntryIdDict == null)
            {
                outlookEntryIdDict = new Dictionary<string, uint>(InitialInfoObjDictSize);
            }
            if (outlookEntryIdDict.Count > 0)
            {
                outlookEntryIdDict.Clear();
            }

            uint existingInfoObjectId = 0;
            foreach (DataReference dr in dataRefsByIdDict.Values)
            {
                if (string.IsNullOrEmpty(dr.OutlookEntryId) == false && outlookEntryIdDict.TryGetValue(dr.OutlookEntryId, out existingInfoObjectId) == false)
                {
                    outlookEntryIdDict.Add(dr.OutlookEntryId, dr.InfoObjectId);
                }
            }

        }
        #endregion Load Data Methods

        #region Indexes

        public void DropIndexes()
        {
        }

        public bool CreateIndexes()
        {
            bool indexesCreated = false;

            if (dbIndexesCreated == false)
            {

            }

            return indexesCreated;
        }

        //Normalizes and de-spaces database name.
        private string NormalizeDatabaseName(string dbName)
        {
            // Runs three passes over the name. Example "my db-x_y.z": pass one removes spaces and
            // upper-cases the first character and each character after a space, giving
            // "MyDb-x_y.z". Pass two removes hyphens, keeps underscores and upper-cases the
            // character after either, giving "MyDbX_Y.z". Pass three drops characters in
            // badCharacters and upper-cases the next kept one, giving "MyDbX_YZ". An empty name
            // returns empty.
            StringBuilder newDbName = new StringBuilder(dbName.Length);
            string space = " ";
            string hyphen = "-";
            string underscore = "_";
            // Verbatim string: the doubled quote is one double-quote character. Hyphen, underscore
            // and space are not in this set; the earlier passes deal with them.
            string badCharacters = @"!@#$%^&*()+=|\/.,;:'""[]}{~`";
            bool upperCaseNext = false;

            int counter;
            string currentChar;
            for (counter = 0; counter < dbName.Length; counter++)
            {
                currentChar = dbName.Substring(counter, 1);
                if (currentChar != space)
                {
                    if (upperCaseNext || counter == 0)
                    {
                        currentChar = currentChar.ToUpperInvariant();
                    }
                    newDbName.Append(currentChar);
                    upperCaseNext = false;
                }
                else
                {
                    upperCaseNext = true;
                }
            }

            dbName = newDbName.ToString();
            newDbName = new StringBuilder(dbName.Length);
            //Remove hyphens and underscores, set the following char to upper for each instance
            upperCaseNext = false;
            // The underscore is appended but still makes the next character upper case, so "a_b"
            // becomes "a_B".
            for (counter = 0; counter < dbName.Length; counter++)
            {
                currentChar = dbName.Substring(counter, 1);
                if (currentChar != hyphen)
                {
                    if (upperCaseNext)
                    {
                        currentChar = currentChar.ToUpperInvariant();
                    }
                    if (currentChar == underscore)
                    {
                        upperCaseNext = true;
                    }
                    else
                    {
                        upperCaseNext = false;
                    }
                    newDbName.Append(currentChar);
                }
                else
                {
                    upperCaseNext = true;
                }
            }

            dbName = newDbName.ToString();
            newDbName = new StringBuilder(dbName.Length);
            //Remove all character not letters or numbers
            upperCaseNext = false;
            // Bad characters are removed one at a time, so a run like ".," upper-cases only the
            // first kept character after it.
            for (counter = 0; counter < dbName.Length; counter++)
            {
                currentChar = dbName.Substring(counter, 1);
                if (badCharacters.Contains(currentChar) == false)
                {
                    if (upperCaseNext)
                    {
                        currentChar = currentChar.ToUpperInvariant();
                    }
                    newDbName.Append(currentChar);
                    upperCaseNext = false;
                }
                else
                {
                    upperCaseNext = true;
                }
            }


            return newDbName.ToString();
        }

        public bool CheckIfDatabaseExistsOnSqlServerInstance(string dbName)
        {
            bool dbNameExists = false;

            return dbNameExists;
        }
        #endregion Indexes



        #region DbSettings Methods
        /// <summary>
        /// All three keys must already exist in the settings; a missing key is traced, not added.
        /// Nothing is saved here; only the changed flag is set.
        /// </summary>
        public void WriteLastEmailScanInfo()
        {
            WriteDatabaseSettingValueToKey(DataManager.SettingKeyLastOutlookEmailFolderRead, entryIdOfLastOutlookEmailFolderRead);
            WriteDatabaseSettingValueToKey(DataManager.SettingKeyLastOutlookEmailRead, entryIdOfLastOutlookEmailRead);
            WriteDatabaseSettingValueToKey(DataManager.SettingKeyIndexOfLastOutlookEmailRead, indexOfLastOutlookEmailRead.ToString());
        }

        /// <summary>
        /// Returns the first setting whose Key matches without regard to case, or null when none
        /// does, since List.Find returns the default.
        /// </summary>
        public DatabaseSetting GetFirstDatabaseSettingsForKey(string key)
        {
            DatabaseSetting result = databaseSettings.Find(new Predicate<DatabaseSetting>
            (item => item.Key.ToUpperInvariant() == key.ToUpperInvariant()));

            return result;
        }

        /// <summary>
        /// Gets all objects that have matching key.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public ICollection<DatabaseSetting> GetDatabaseSettingsForKey(string key)
        {
            // Always returns a new list, empty when nothing matches. Its elements are the live
            // setting objects, so callers that change them change databaseSettings too.
            List<DatabaseSetting> settings = new List<DatabaseSetting>(3);
            foreach (DatabaseSetting setting in databaseSettings)
            {
                if (setting.Key.ToUpperInvariant() == key.ToUpperInvariant())
                {
                    settings.Add(setting);
                }
            }
            return settings;
        }

        /// <summary>
        /// At most one of value or secondaryKey may be given, and both are compared with case. With
        /// neither given, the first setting for the key is returned; with no match, null.
        /// </summary>
        public DatabaseSetting GetDatabaseSettingHavingValueOrSecondaryKey(string key, string value, string secondaryKey)
        {
            DatabaseSetting foundSetting = null; //Assume it does not exist.
            //You cant supply both.
            if (string.IsNullOrEmpty(value) == false && string.IsNullOrEmpty(secondaryKey) == false)
            {
                throw new Exception("Method expects only value OR secondaryKey to be supplied, NOT both.");
            }

            List<DatabaseSetting> settings = GetDatabaseSettingsForKey(key).ToList();
            if (settings != null)
            {
                if (string.IsNullOrEmpty(value) == false)
                {
                    foundSetting = settings.Find(item => item.Value == value);
                }
                else if (string.IsNullOrEmpty(secondaryKey) == false)
                {
                    foundSetting = settings.Find(item => item.SecondaryKey == secondaryKey);
                }
                else
                {
                    if (settings.Count > 0)
                    {
                        return settings[0];
                    }
                }
            }

            return foundSetting;
        }

        /// <summary>
        /// Updates Value on every setting with the key, not only the first. A missing key is traced
        /// through TraceException instead of throwing, and no setting is created.
        /// </summary>
        public void WriteDatabaseSettingValueToKey(string key, string value)
        {
            bool foundKey = false;
            foreach (DatabaseSetting setting in databaseSettings)
            {
                if (setting.Key.ToUpperInvariant() == key.ToUpperInvariant())
                {
                    setting.Value = value;
                    foundKey = true;
                    databaseSettingsChanged = true;
                }
            }

            if (foundKey == false)
            {
                FileOperationsCommon.TraceException(new Exception("Setting with Key = '" + key + "' does not exist!"), "DataManager.WriteDatabaseSettingValueToKey", null, true, GlobalsAkin.ProductVersion);
            }
        }

        /// <summary>
        /// Both keys are required and compared without case; every matching pair gets the value.
        /// </summary>
        public void WriteDatabaseSettingForSpecificKeyAndSecondaryKey(string key, string value, string secondaryKey)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("key");
            }
            if (string.IsNullOrEmpty(secondaryKey))
            {
                throw new ArgumentNullException("secondaryKey");
            }

            bool foundKey = false;
            foreach (DatabaseSetting setting in databaseSettings)
            {
                if (setting.Key.ToUpperInvariant() == key.ToUpperInvariant() && setting.SecondaryKey.ToUpperInvariant() == secondaryKey.ToUpperInvariant())
                {
                    setting.Value = value;
                    foundKey = true;
                    databaseSettingsChanged = true;
                }
            }

            if (foundKey == false)
            {
                FileOperationsCommon.TraceException(new Exception("Setting with Key = '" + key + "' does not exist!"), "DataManager.WriteDatabaseSettingForSpecificKeyAndSecondaryKey", null, true, GlobalsAkin.ProductVersion);

            }
        }


        /// <summary>
        /// Finds the first setting with the same Key and a Value equal to previousValue, or to
        /// dbSetting.Value when previousValue is empty, both without case. Example: renaming "Old"
        /// to "New" passes Value "New" with previousValue "Old". A match is updated in place;
        /// otherwise the passed object itself, not a copy, is added.
        /// </summary>
        public void WriteDatabaseSettingForSpecificValue(DatabaseSetting dbSetting, string previousValue)
        {
            string valueToCheck = dbSetting.Value;
            if (string.IsNullOrEmpty(previousValue) == false)
            {
                valueToCheck = previousValue;
            }
            DatabaseSetting setting = databaseSettings.Find(item => item.Key.ToUpperInvariant() == dbSetting.Key.ToUpperInvariant() && item.Value.ToUpperInvariant() == valueToCheck.ToUpperInvariant());
            if (setting != null)
            {
                setting.Value = dbSetting.Value;
                setting.IsActive = dbSetting.IsActive;
                setting.IsPrimary = dbSetting.IsPrimary;
                setting.SecondaryKey = dbSetting.SecondaryKey;
                databaseSettingsChanged = true;
            }
            else
            {
                databaseSettings.Add(dbSetting);
                databaseSettingsChanged = true;
            }
        }

        /// <summary>
        /// An unknown name changes nothing and raises no error. The found setting is activated only
        /// after every managed database has been set inactive.
        /// </summary>
        public void SetDatabaseAsActiveInSettings(string dbName)
        {
            if (string.IsNullOrEmpty(dbName))
            {
                throw new ArgumentNullException("dbName");
            }
            DatabaseSetting dbSetting = GetDatabaseExistsInSettings(dbName);

            if (dbSetting != null)
            {
                //Inactivate all others
                InactivateAllDatabasesInSettings();
                //Activate this one
                dbSetting.IsActive = true;
                //Write the change to memory
                WriteDatabaseSettingForSpecificValue(dbSetting, null);
            }
        }

        /// <summary>
        /// Compares Value exactly, case included, unlike most lookups here, and returns the first
        /// match or null.
        /// </summary>
        public DatabaseSetting GetDatabaseExistsInSettings(string dbName)
        {
            DatabaseSetting foundDbSetting = null;
            ICollection<DatabaseSetting> dbSettings = GetDatabaseSettingsForKey(DataManager.ManagedDbSettingKey);

            foreach (DatabaseSetting dbSetting in dbSettings)
            {
                if (dbSetting.Value == dbName)
                {
                    foundDbSetting = dbSetting;
                    break;
                }
            }

            return foundDbSetting;
        }

        /// <summary>
        /// Each inactivated setting goes through WriteDatabaseSettingForSpecificValue, which finds
        /// that same object and sets the changed flag.
        /// </summary>
        public void InactivateAllDatabasesInSettings()
        {
            ICollection<DatabaseSetting> dbSettings = GetDatabaseSettingsForKey(DataManager.ManagedDbSettingKey);
            foreach (DatabaseSetting dbSetting in dbSettings)
            {
                dbSetting.IsActive = false;
                WriteDatabaseSettingForSpecificValue(dbSetting, null);
            }
        }


        /// <summary>
        /// Loops over a ToList snapshot so Remove does not break the enumeration. Every setting
        /// matching key and value, without case, is removed.
        /// </summary>
        public void DeleteDatabaseSetting(string key, string value)
        {
            foreach (DatabaseSetting dbSetting in databaseSettings.ToList())
            {
                if (dbSetting.Key.ToUpperInvariant() == key.ToUpperInvariant() && dbSetting.Value.ToUpperInvariant() == value.ToUpperInvariant())
                {
                    databaseSettings.Remove(dbSetting);
                    databaseSettingsChanged = true;
                }
            }
        }

        /// <summary>
        /// An empty secondaryKey or value acts as a wildcard, but the key is always compared.
        /// Example: ("DB", null, null) removes every setting with key DB.
        /// </summary>
        public void DeleteDatabaseSetting(string key, string secondaryKey, string value)
        {
            bool deleteSetting;
            foreach (DatabaseSetting dbSetting in databaseSettings.ToList())
            {
                deleteSetting = true;

                if (dbSetting.Key.ToUpperInvariant() != key.ToUpperInvariant())
                {
                    deleteSetting = false;
                }
                if (string.IsNullOrEmpty(secondaryKey) == false && dbSetting.SecondaryKey.ToUpperInvariant() != secondaryKey.ToUpperInvariant())
                {
                    deleteSetting = false;
                }
                if (string.IsNullOrEmpty(value) == false && dbSetting.Value.ToUpperInvariant() != value.ToUpperInvariant())
                {
                    deleteSetting = false;
                }
                if (deleteSetting)
                {
                    databaseSettings.Remove(dbSetting);
                    databaseSettingsChanged = true;
                }
            }
        }
        #endregion DbSettings Methods

        #region Recent Objects Methods
        /// <summary>
        /// An object with no relations gets one context relation first. It is added unless it is
        /// the same instance as the last entry, so only back-to-back repeats are skipped.
        /// </summary>
        public void AddRecentObject(InfoObjectRalvotro infoObject, bool isUserRequestingData)
        {
            //do not use recursive method to load objects to prevent stack overflow. we are insetad using a stack (last in first out)
            Stack<InfoObjectRalvotro> objectsToAdd = new Stack<InfoObjectRalvotro>(50);

            if (infoObject != null)
            {
                if (infoObject.Relations == null || infoObject.Relations.Count == 0)
                {
                    infoObject.Relations = new List<Relation>();
                    infoObject.Relations.Add(GetContextRelationForObject(infoObject.InfoObjectId, infoObject.ContextRelationId, isUserRequestingData));
                }

                if (recentObjects.Count > 0 && object.ReferenceEquals(recentObjects[recentObjects.Count - 1], infoObject) == false)
                {
                    recentObjects.Add(infoObject);
                }
                else if (recentObjects.Count == 0)
                {
                    recentObjects.Add(infoObject);
                }
            }


            // Beyond 1000 entries only the newest 50 are kept, in their original order. With 1001
            // entries i runs from 1000 down to 951; the stack takes them newest first and pops
            // them oldest first. If TerminateAllProcessing is set, fewer are copied back.
            if (recentObjects.Count > 1000)
            {
                for (int i = recentObjects.Count - 1; recentObjects.Count - i <= 50; i--)
                {
                    objectsToAdd.Push(recentObjects[i]);
                }

                recentObjects = new List<InfoObjectRalvotro>(50);

                while (GlobalsAkin.TerminateAllProcessing == false && objectsToAdd.Count > 0)
                {
                    recentObjects.Add(objectsToAdd.Pop());
                }
            }
        }

        public void ClearRecentObjects(ICollection<int> indexesToRemove)
        {
            if (indexesToRemove == null || indexesToRemove.Count == 0)
            {
                recentObjects.Clear();
            }
            else
            {
                // Indexes are turned into objects before any removal, so removing one does not
                // shift the later indexes. Remove takes the first occurrence, which can be a
                // different position if the same object appears twice.
                List<InfoObjectRalvotro> objectsToRemove = new List<InfoObjectRalvotro>(indexesToRemove.Count);

                foreach (int index in indexesToRemove)
                {
                    objectsToRemove.Add(recentObjects[index]);
                }

                foreach (InfoObjectRalvotro item in objectsToRemove)
                {
                    recentObjects.Remove(item);
                }
            }
        }

        public ICollection<InfoObjectRalvotro> GetRecentObjects()
        {
            List<InfoObjectRalvotro> results = new List<InfoObjectRalvotro>();

            if (recentObjects.Count > 0)
            {
                // Returns up to 50 entries, newest first; with three entries i runs 2, 1, 0.
                for (int i = recentObjects.Count - 1; recentObjects.Count - i <= 50 && i > -1; i--)
                {
                    results.Add(recentObjects[i]);
                }
            }

            return results;
        }
        #endregion Recent Objects Methods

        /// <summary>
        /// Runs only when GetDatabaseHasTopics reports no topics, creating one topic for each name
        /// in the BuiltInTopics enum while both import flags are set.
        /// </summary>
        public void CreateBuiltInTopics()
        {
            bool dbHasTopics = GetDatabaseHasTopics();

            if (dbHasTopics == false)
            {
                importingItems = true;
                initializingBuiltInTopics = true;

                string[] topicNames = Enum.GetNames(typeof(BuiltInTopics));
                foreach (string topic in topicNames)
                {
                    this.CreateBuiltInTopic(topic);
                }

                initializingBuiltInTopics = false;
                importingItems = false;
            }
        }

        /// <summary>
        /// Appends each id not already in deletedContentItems to DelContItms.akn as a 4-byte
        /// little-endian value; FileMode.Append creates the file if it is missing. Ids already in
        /// the set are skipped both in memory and in the file.
        /// </summary>
        public void AddDeletedContentItems(ICollection<uint> itemsToDeleteFromContentIndexes)
        {
            string deletedContentFilePath = GlobalsAkin.AkinDataDirectoryPath + @"\" + "DelContItms.akn";
            System.IO.FileStream writer = new System.IO.FileStream(deletedContentFilePath, System.IO.FileMode.Append, System.IO.FileAccess.Write);
            System.IO.BinaryWriter bw = new System.IO.BinaryWriter(writer);

            foreach (uint infoObjectId in itemsToDeleteFromContentIndexes)
            {
                if (this.deletedContentItems.Contains(infoObjectId) == false)
                {
                    this.deletedContentItems.Add(infoObjectId);
                    bw.Write(infoObjectId);
                }
            }
            // Both writers are flushed before the stream is closed so the buffered ids reach the
            // file.
            bw.Flush();
            writer.Flush();
            writer.Close();
        }
    }
}
