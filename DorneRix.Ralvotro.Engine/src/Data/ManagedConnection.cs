/*
 * Wraps one SQL Server connection that is opened as soon as the object is built, along with a
 * usage state and the name of the method using it.
 */
using System.Data.SqlClient;

namespace DorneRix.Ralvotro.Engine.Data
{
    public class ManagedConnection
    {
        ConnectionUsageStates state;
        public string UserMethodName { get; set; }

        /// <summary>
        /// Setting the state to Available clears UserMethodName, so a released connection keeps no
        /// old user name; other states leave the name unchanged.
        /// </summary>
        public ConnectionUsageStates State
        {
            get { return state; }
            set
            {
                state = value;
                // Reset if it becomes available
                if (state == ConnectionUsageStates.Available)
                {
                    this.UserMethodName = string.Empty;
                }
            }
        }

        public SqlConnection Connection { get; set; }
        /// <summary>
        /// Open runs inside the constructor, so a bad connection string or an unreachable server
        /// throws here and no object is returned.
        /// </summary>
        public ManagedConnection(string setConnectionString)
        {
            this.Connection = new SqlConnection(setConnectionString);
            // The new Task/Async basedmultithread approach this connection will stay open always!
            // This could get disconnected by the SQL Server due to inactivity hence should call this.Connection.State == ConnectionState.Open each time before using this!!
            this.Connection.Open();
            this.State = ConnectionUsageStates.Available;

        }
    }
}
