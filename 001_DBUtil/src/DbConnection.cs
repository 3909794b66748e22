using FirebirdSql.Data.FirebirdClient;

namespace DBUtil
{
    /// <summary>
    /// The Firebird connection that Db wraps. The path is either a database file on this machine
    /// or "host:file"; srvType 1 opens the file with the embedded server, any other value goes
    /// through a server.
    /// </summary>
    public class DbConnection
    {
        private readonly string connStr;
        private FbConnection fbConn;

        public DbConnection(string s_DbPath, string s_DbUser, string s_DbPass, int s_DbSrvType)
        {
            FbConnectionStringBuilder csb = new FbConnectionStringBuilder();
            string dataSource = "localhost";
            string database = s_DbPath;
            // "host:path" names the server; a drive letter such as "C:\" is part of the path.
            int pos = s_DbPath.IndexOf(':');
            if (pos > 1)
            {
                dataSource = s_DbPath.Substring(0, pos);
                database = s_DbPath.Substring(pos + 1);
            }
            csb.DataSource = dataSource;
            csb.Database = database;
            csb.UserID = s_DbUser;
            csb.Password = s_DbPass;
            csb.Charset = "UTF8";
            csb.ServerType = s_DbSrvType == 1 ? FbServerType.Embedded : FbServerType.Default;
            connStr = csb.ToString();
        }

        /// <summary>
        /// The one open connection, opened on first use and again after it was closed.
        /// </summary>
        public FbConnection getConnection()
        {
            if (fbConn == null)
            {
                fbConn = new FbConnection(connStr);
            }
            if (fbConn.State != System.Data.ConnectionState.Open)
            {
                fbConn.Open();
            }
            return fbConn;
        }
    }
}
