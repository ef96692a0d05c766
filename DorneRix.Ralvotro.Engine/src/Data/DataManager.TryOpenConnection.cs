/*
 * Part of DataManager that holds the keyword-file busy flag, a reused deserialized relation, two
 * lookups of data references (by name or path and by id), the marker string that opens every
 * serialized relation record, and a connection opener that retries.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using DorneRix.Ralvotro.CommonTypes;
using DorneRix.Ralvotro.ProcessManagement;
using DorneRix.Ralvotro.WCFSharedContracts;

namespace DorneRix.Ralvotro.Engine.Data
{
    public sealed partial class DataManager
    {
        private volatile bool keywordsFileInUse = false;

        private DeserializedRelation desRelation;

        #region data reference storage dictionaries

        private Dictionary<AkinString, DataReference> dataRefsByNameOrPathDict;
        
        //also store in InfoObject ID dictionary for performance
        private Dictionary<uint, DataReference> dataRefsByIdDict;

        #endregion
        
        private const string RelationRecMarker = "|RL|";

        /// <summary>
        /// Retries by recursion: a failed Open with attemptCount below 5 sleeps 3 seconds and calls
        /// itself again with the count plus one, so a caller starting from 0 gets six tries before
        /// the last error is thrown.
        /// </summary>
        private void TryOpenConnection(SqlConnection sqlConn, int attemptCount)
        {
            int maxAttempts = 5;
            try
            {
                sqlConn.Open();
            }
            catch (Exception err)
            {
                if (attemptCount < maxAttempts)
                {
                    attemptCount++;
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(3));
                    this.TryOpenConnection(sqlConn, attemptCount);
                }
                else
                {
                    throw (err);
                }
            }
        }
    }
}
