// Stand-in for the maker's POSMySQL library: the members of CDBUtil that the pages call,
// written from those calls, on MySql.Data.
using System.Configuration;
using System.Data;
using MySql.Data.MySqlClient;

namespace POSMySQL.POSControl
{
    public class CDBUtil
    {
        // Opens a connection to dbName on server, as the user and password of the site's settings.
        public MySqlConnection EstablishConnection(string server, string dbName)
        {
            MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder();
            builder.Server = server;
            builder.Database = dbName;
            builder.UserID = ConfigurationManager.AppSettings["DBUser"];
            builder.Password = ConfigurationManager.AppSettings["DBPassword"];
            MySqlConnection conn = new MySqlConnection(builder.ConnectionString);
            conn.Open();
            return conn;
        }

        // Returns the rows of a query.
        public DataTable List(string query, MySqlConnection conn)
        {
            DataTable dt = new DataTable();
            new MySqlDataAdapter(query, conn).Fill(dt);
            return dt;
        }

        // Runs one statement, or several joined by ';'.
        public void sqlExecute(string query, MySqlConnection conn)
        {
            new MySqlCommand(query, conn).ExecuteNonQuery();
        }
    }
}
