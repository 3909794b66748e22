/*
 * Wraps one shared Firebird connection: the constructor settles the database path and builds the
 * connection wrapper, and the query methods run their commands on that connection. Each query
 * method builds an FbCommand, binds the o_Param array by position to @p1, @p2 and so on, and runs
 * it in a transaction it begins itself, except GetIdT, which uses the caller's transaction. Most
 * methods report failure through ResultQuery or ResultData flags, or a zero id, instead of
 * throwing: the error is shown in a message box when b_ShowMsgError is true, written to
 * SYSTEM_Logging and rolled back. The remaining helpers write and read tables as XML or CSV files
 * and query the Firebird system tables to check for tables, fields and constraints.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.Data.OleDb;
using System.IO;

using FirebirdSql.Data.FirebirdClient;

namespace DBUtil
{
    public class Db
    {
        /// <summary>
        /// Shared by every query method: each call takes conn.getConnection() for its command and
        /// its own transaction, so all work in one Db instance goes over one connection.
        /// </summary>
        public DbConnection conn;
        /// <summary>
        /// Set only by the constructor; when true, several methods write the query text to the
        /// trace log after it succeeds.
        /// </summary>
        private bool bTrace = false;
        /// <summary>
        /// Only i_Trace equal to 1 turns tracing on; any other value leaves it off. User, password
        /// and server type go to DbConnection unchanged.
        /// </summary>
        public Db(string s_DbPath , int i_Trace, string s_DbUser = "SYSDBA", string s_DBPass = "masterkey", int s_DbSrvType = 0)
        {

            if (i_Trace == 1)
            { bTrace = true; }
            // An empty path skips the relocation below and goes to DbConnection as is, as does any
            // path that does not start with a backslash.
            if (s_DbPath.Length > 0)
            {
                // A path starting with a backslash is taken as relative to the application folder.
                // The file there is a template, copied once to a fixed file under the user's
                // ApplicationData folder, and that copy is what gets opened. Example:
                // "\data\base.fdb" is copied from BaseDirectory + "\data\base.fdb" on the first
                // run. Later runs find the copy and keep it, so a newer template never replaces an
                // existing user copy.
                if (s_DbPath.Substring(0, 1).Equals(@"\"))
                {
                    string Dir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + @"\GeotekField";
                    if (!Directory.Exists(Dir))
                    {
                        Directory.CreateDirectory(Dir);
                    }
                    if (!File.Exists(Dir + @"\dorvatra.fdb"))
                    {
                        File.Copy(AppDomain.CurrentDomain.BaseDirectory + s_DbPath, Dir + @"\dorvatra.fdb");
                    }
                    s_DbPath = Dir + @"\dorvatra.fdb";
                }
              
            }
            conn = new DbConnection(s_DbPath, s_DbUser, s_DBPass, s_DbSrvType);
        }

        /// <summary>
        /// Runs a statement that returns no rows and puts the affected-row count, as text, in
        /// ResultText. Errors are not thrown; they are reported through bError and ErrorText.
        /// </summary>
        public ResultQuery ExecSQLP(String s_Query, Object[] o_Param = null, bool b_Commit = true, bool b_ShowMsgError = true)
        {
            ResultQuery r = new ResultQuery();
            try
            {
                FbCommand cmd = new FbCommand(s_Query, conn.getConnection());
                FbTransaction trans = conn.getConnection().BeginTransaction();
                cmd.Transaction = trans;
                try
                {
                    int i = 1;

                    // Elements are bound by position: o_Param { 5, "", null } gives @p1 = 5 and a
                    // null value for both @p2 and @p3, so the query text must use exactly these
                    // names. A null array binds nothing.
                    if (o_Param != null)
                    {
                        foreach (Object o in o_Param)
                        {
                            if (o != null)
                            {
                                // Any element whose ToString() is empty, not only "", is bound
                                // with a null value, just as a null element is.
                                if (o.ToString() != "")
                                {
                                    cmd.Parameters.AddWithValue("@p" + i.ToString(), o);
                                }
                                else
                                {
                                    cmd.Parameters.AddWithValue("@p" + i.ToString(), null);
                                }
                            }
                            else
                            {
                                cmd.Parameters.AddWithValue("@p" + i.ToString(), null);
                            }
                            i = i + 1;
                        }
                    }
                    // ExecuteNonQuery returns the number of affected rows, so ResultText holds a
                    // number such as "3" on success.
                    r.ResultText = cmd.ExecuteNonQuery().ToString();
                    r.bError = false;
                    // With b_Commit false the transaction is never committed here; it is still
                    // disposed in finally.
                    if (b_Commit == true)
                    {
                        trans.Commit();
                    }
                }
                catch (System.Exception e)
                {
                    if (b_ShowMsgError == true)
                    {
                        MessageBox.Show("Ошибка выполнения запроса:" + System.Environment.NewLine + s_Query + System.Environment.NewLine + e.Message);
                    }
                    r.ErrorText = e.Message;
                    r.bError = true;

                    // Each bound parameter is logged as "name : value" before the rollback, so the
                    // log shows the values that went with the failing query.
                    if (cmd.Parameters != null)
                    {
                        foreach (FbParameter parameter in cmd.Parameters)
                        {
                            SYSTEM_Logging.ErrorLog(parameter.ParameterName.ToString()+ " : " + Convert.ToString(parameter.Value));
                        }
                    }

                    // If Rollback itself throws, finally still disposes the objects, and the outer
                    // catch then replaces ErrorText with that newer message.
                    trans.Rollback();
                    SYSTEM_Logging.ErrorLog("ExecSQLP. Ошибка выполнения запроса:" + System.Environment.NewLine + s_Query + System.Environment.NewLine + e.Message);
                }
                finally
                {
                    cmd.Dispose();
                    trans.Dispose();
                }
            }
            catch (System.Exception e)
            {
                // This outer handler catches failures from before the inner try, such as creating
                // the command or beginning the transaction, when no rollback is possible.
                if (b_ShowMsgError == true)
                {
                    MessageBox.Show(e.Message);
                }
                r.ErrorText = e.Message;
                r.bError = true;
                SYSTEM_Logging.ErrorLog(e.Message);
            }
            return r;
        }

        public ResultQuery PutStringStreamToBlob(String s_Query, Object[] o_Param = null, bool b_Commit = true, bool b_ShowMsgError = true)
        {
            ResultQuery r = new ResultQuery();
            try
            {
                FbCommand cmd = new FbCommand(s_Query, conn.getConnection());
                FbTransaction trans = conn.getConnection().BeginTransaction();
                cmd.Transaction = trans;
                try
                {
                    int i = 1;

                    // o_Param is required here: a null array, or a first element that is not a
                    // MemoryStream, makes this loop throw inside the try, so the call ends in the
                    // error path with a rollback.
                    foreach (Object o in o_Param)
                    {
                        if (i == 1)
                        {
                            MemoryStream _stream = (MemoryStream)o;
                            // The writer usually leaves the stream positioned at its end; without
                            // this rewind ReadToEnd would return an empty string.
                            _stream.Position = 0;
                            StreamReader reader = new StreamReader(_stream);
                            string _result = reader.ReadToEnd();
                            if (_result != null)
                            {
                                FbParameter par = new FbParameter("@p" + i.ToString(), FbDbType.Char);
                                par.Value = _result;
                                cmd.Parameters.Add(par);
                            }
                        }
                        else
                        {
                            if (o != null)
                            {
                                if (o.ToString() != "")
                                {
                                    cmd.Parameters.AddWithValue("@p" + i.ToString(), o);
                                }
                                else
                                {
                                    cmd.Parameters.AddWithValue("@p" + i.ToString(), null);
                                }
                            }
                            else
                            {
                                cmd.Parameters.AddWithValue("@p" + i.ToString(), null);
                            }
                        }
                        i = i + 1;
                    }
                    r.ResultText = cmd.ExecuteNonQuery().ToString();
                    r.bError = false;
                    if (b_Commit == true)
                    {
                        trans.Commit();
                    }
                    // The trace entry is written only after ExecuteNonQuery and the optional
                    // commit succeed.
                    if (bTrace == true)
                    {
                        SYSTEM_Logging.TraceLog(s_Query);
                    }

                }
                catch (System.Exception e)
                {
                    if (b_ShowMsgError == true)
                    {
                        MessageBox.Show("Ошибка выполнения запроса:" + System.Environment.NewLine + s_Query + System.Environment.NewLine + e.Message);
                    }
                    r.ErrorText = e.Message;
                    r.bError = true;
                    trans.Rollback();
                    SYSTEM_Logging.ErrorLog("Ошибка выполнения запроса:" + System.Environment.NewLine + s_Query + System.Environment.NewLine + e.Message);
                }
                finally
                {
                    cmd.Dispose();
                    trans.Dispose();
                }
            }
            catch (System.Exception e)
            {
                if (b_ShowMsgError == true)
                {
                    MessageBox.Show(e.Message);
                }
                r.ErrorText = e.Message;
                r.bError = true;
                SYSTEM_Logging.ErrorLog(e.Message);
            }
            return r;
        }

        public ResultQuery PutFileToBlob(String s_Query, Object[] o_Param = null, bool b_Commit = true, bool b_ShowMsgError = true)
        {
            ResultQuery r = new ResultQuery();
            try
            {
                FbCommand cmd = new FbCommand(s_Query, conn.getConnection());
                FbTransaction trans = conn.getConnection().BeginTransaction();
                cmd.Transaction = trans;
                try
                {
                    int i = 1;

                    foreach (Object o in o_Param)
                    {
                        if (i == 1)
                        {
                            byte[] image = null;
                            // A null first element, or a path that cannot be opened, throws here
                            // and ends in the error path with a rollback.
                            FileInfo fileInfo = new FileInfo(o.ToString());
                            using (FileStream fileStream = fileInfo.OpenRead())
                            {
                                BinaryReader reader = new BinaryReader(fileStream);
                                // ReadBytes gets the full file length at once, so the whole file
                                // is held in memory before it is bound.
                                image = reader.ReadBytes((int)fileInfo.Length);
                            }
                            if (image != null)
                            {
                                FbParameter par = new FbParameter("@p" + i.ToString(), FbDbType.Binary);
                                par.Value = image;
                                cmd.Parameters.Add(par);
                            }
                        }
                        else
                        {

                            if (o != null)
                            {
                                if (o.ToString() != "")
                                {
                                    cmd.Parameters.AddWithValue("@p" + i.ToString(), o);
                                }
                                else
                                {
                                    cmd.Parameters.AddWithValue("@p" + i.ToString(), null);
                                }
                            }
                            else
                            {
                                cmd.Parameters.AddWithValue("@p" + i.ToString(), null);
                            }
                        }
                        i = i + 1;
                    }
                    r.ResultText = cmd.ExecuteNonQuery().ToString();
                    r.bError = false;
                    if (b_Commit == true)
                    {
                        trans.Commit();
                    }
                    if (bTrace == true)
                    {
                        SYSTEM_Logging.TraceLog(s_Query);
                    }

                }
                catch (System.Exception e)
                {
                    if (b_ShowMsgError == true)
                    {
                        MessageBox.Show("Ошибка выполнения запроса:" + System.Environment.NewLine + s_Query + System.Environment.NewLine + e.Message);
                    }
                    r.ErrorText = e.Message;
                    r.bError = true;
                    trans.Rollback();
                    SYSTEM_Logging.ErrorLog("Ошибка выполнения запроса:" + System.Environment.NewLine + s_Query + System.Environment.NewLine + e.Message);
                }
                finally
                {
                    cmd.Dispose();
                    trans.Dispose();
                }
            }
            catch (System.Exception e)
            {
                if (b_ShowMsgError == true)
                {
                    MessageBox.Show(e.Message);
                }
                r.ErrorText = e.Message;
                r.bError = true;
                SYSTEM_Logging.ErrorLog(e.Message);
            }
            return r;
        }

        /// <summary>
        /// Runs a query and returns a single value: the rows are filled into a DataSet and the
        /// caller gets data.getObject(0, 0), so only the first cell counts. HasError and ErrorText
        /// are set on a local ResultData that is not returned, so the caller sees only what
        /// getObject yields. b_Commit defaults to false because this is meant for reads.
        /// </summary>
        public Object GetOneIdP(String s_Query, Object[] o_Param = null, Boolean b_Commit = false, bool b_ShowMsgError = true)
        {
            ResultData data = new ResultData();
            try
            {
                FbTransaction trans = conn.getConnection().BeginTransaction();
                FbCommand cmd = new FbCommand(s_Query, conn.getConnection());
                cmd.Transaction = trans;
                FbDataAdapter da = new FbDataAdapter();
                try
                {
                    int i = 1;
                    if (o_Param != null)
                    {
                        foreach (Object o in o_Param)
                        {
                            if (o != null)
                            {
                                if (o.ToString() != "")
                                {
                                    cmd.Parameters.AddWithValue("@p" + i.ToString(), o);
                                }
                                else
                                {
                                    cmd.Parameters.AddWithValue("@p" + i.ToString(), null);
                                }
                            }
                            else
                            {
                                cmd.Parameters.AddWithValue("@p" + i.ToString(), null);
                            }
                            i = i + 1;
                        }
                    }
                    da.SelectCommand = cmd;
                    DataSet ds = new DataSet();
                    da.Fill(ds);
                    // A statement that returns no result set leaves the DataSet without tables, so
                    // this index throws and the call goes to the error path.
                    data.Data = ds.Tables[0];

                    if (b_Commit == true)
                    {
                        trans.Commit();
                    }
                    if (bTrace == true)
                    {
                        SYSTEM_Logging.TraceLog(s_Query);
                    }
                }
                catch (System.Exception e)
                {
                    if (b_ShowMsgError == true)
                    {
                        MessageBox.Show("Ошибка выполнения запроса:" + System.Environment.NewLine + s_Query + System.Environment.NewLine + e.Message);
                    }
                    data.HasError = true;
                    data.ErrorText = e.Message;
                    trans.Rollback();
                    SYSTEM_Logging.ErrorLog("Ошибка выполнения запроса:" + System.Environment.NewLine + s_Query + System.Environment.NewLine + e.Message);
                }
                finally
                {
                    cmd.Dispose();
                    da.Dispose();
                    trans.Dispose();
                }
            }
            catch (System.Exception e)
            {
                if (b_ShowMsgError == true)
                {
                    MessageBox.Show(e.Message);
                }
                data.ErrorText = e.Message;
                data.HasError = true;
                SYSTEM_Logging.ErrorLog(e.Message);
            }
            return data.getObject(0, 0);
        }


        /// <summary>
        /// Draws the next value from the generator named GEN_&lt;s_Table&gt;_ID. Example: s_Table
        /// "ORDERS" with the generator at 41 runs gen_id(GEN_ORDERS_ID,1) and returns 42. On any
        /// failure the result stays 0.
        /// </summary>
        public Int32 GetId(String s_Table, Boolean b_Commit = false, bool b_ShowMsgError = true)
        {
            Int32 i = 0;

            try
            {
                // s_Table goes into the SQL text as is, since generator names cannot be bound as
                // parameters.
                String s_Query = "SELECT gen_id(GEN_" + s_Table + "_ID,1) from rdb$database";
                FbTransaction trans = conn.getConnection().BeginTransaction();
                FbCommand cmd = new FbCommand(s_Query, conn.getConnection());
                cmd.Transaction = trans;
                try
                {
                    // Firebird does not undo gen_id increments on rollback, so the value is used
                    // up even though this transaction is never committed.
                    FbDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        // rdb$database always holds one row, so this loop runs once and i gets the
                        // new generator value.
                        i = Helper.getInt(reader.GetString(0).ToString());
                    }
                    reader.Close();
                }
                catch (System.Exception e)
                {
                    if (b_ShowMsgError == true)
                    {
                        MessageBox.Show("Ошибка выполнения запроса:" + System.Environment.NewLine + s_Query + System.Environment.NewLine + e.Message);
                    }
                    trans.Rollback();
                    SYSTEM_Logging.ErrorLog("Ошибка выполнения запроса:" + System.Environment.NewLine + s_Query + System.Environment.NewLine + e.Message);
                }
                finally
                {
                    cmd.Dispose();
                    trans.Dispose();
                }
            }
            catch (System.Exception e)
            {
                if (b_ShowMsgError == true)
                {
                    MessageBox.Show(e.Message);
                }
                SYSTEM_Logging.ErrorLog(e.Message);
            }
            return i;
        }

        /// <summary>
        /// Reserves num values from GEN_&lt;s_Table&gt;_ID inside the caller's transaction fbt.
        /// gen_id adds num and returns the new value, so with the generator at 100 and num 5 it
        /// returns 105, and 101 to 105 are the reserved ids. fbt stays owned by the caller and is
        /// not committed or disposed here.
        /// </summary>
        public Int32 GetIdT(String s_Table, FbTransaction fbt, Int32 num = 1)
        {
            Int32 i = 0;

            try
            {
                String s_Query = "SELECT gen_id(GEN_" + s_Table + "_ID, " + num.ToString() + ") from rdb$database";
                FbCommand cmd = new FbCommand(s_Query, conn.getConnection());
                cmd.Transaction = fbt;
                try
                {
                    FbDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        i = Helper.getInt(reader.GetString(0).ToString());
                    }
                    reader.Close();
                }
                catch (System.Exception e)
                {
                    // On failure this rolls back the caller's own transaction and passes the
                    // error on, so the caller stops instead of going on with id 0.
                    fbt.Rollback();
                    SYSTEM_Logging.ErrorLog("Ошибка выполнения запроса:" + System.Environment.NewLine + s_Query + System.Environment.NewLine + e.Message);
                    throw;
                }
                finally
                {
                    cmd.Dispose();
                }
            }
            catch (System.Exception e)
            {
                // Failures from the inner catch come here too, so they are logged a second time,
                // by message only, before they are rethrown.
                SYSTEM_Logging.ErrorLog(e.Message);
                throw;
            }
            return i;
        }

        /// <summary>
        /// Same block reservation as GetIdT, but in a transaction of its own: Num ids are taken and
        /// the highest one is returned. Example: generator at 10, Num 3 returns 13, so 11 to 13 are
        /// free to use. Returns 0 on failure.
        /// </summary>
        public Int32 GetIdS(String s_Table, Int32 Num, Boolean b_Commit = false, bool b_ShowMsgError = true)
        {
            Int32 i = 0;

            try
            {
                String s_Query = "SELECT gen_id(GEN_" + s_Table + "_ID, " + Num.ToString() + ") from rdb$database";
                FbTransaction trans = conn.getConnection().BeginTransaction();
                FbCommand cmd = new FbCommand(s_Query, conn.getConnection());
                cmd.Transaction = trans;
                FbDataAdapter da = new FbDataAdapter();
                try
                {
                    FbDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {                        
                        i = Helper.getInt(reader.GetString(0).ToString());
                    }
                    reader.Close();
                }
                catch (System.Exception e)
                {
                    if (b_ShowMsgError == true)
                    {
                        MessageBox.Show("Ошибка выполнения запроса:" + System.Environment.NewLine + s_Query + System.Environment.NewLine + e.Message);
                    }
                    trans.Rollback();
                    SYSTEM_Logging.ErrorLog("Ошибка выполнения запроса:" + System.Environment.NewLine + s_Query + System.Environment.NewLine + e.Message);
                }
                finally
                {
                    cmd.Dispose();             
                    trans.Dispose();
                }
            }
            catch (System.Exception e)
            {
                if (b_ShowMsgError == true)
                {
                    MessageBox.Show(e.Message);
                }
                SYSTEM_Logging.ErrorLog(e.Message);
            }
            return i;
        }

        public ResultQuery ExecProcP(String s_PrcName, Object[] o_Param = null, bool b_Commit = true, bool b_ShowMsgError = true)
        {
            ResultQuery r = new ResultQuery();
            try
            {
                String s_Query = s_PrcName;
                s_Query = "execute procedure " + s_Query;
                FbCommand cmd = new FbCommand(s_Query, conn.getConnection());
                FbTransaction trans = conn.getConnection().BeginTransaction();
                cmd.Transaction = trans;
                try
                {
                    int i = 1;

                    if (o_Param != null)
                    {
                        foreach (Object o in o_Param)
                        {
                            if (o != null)
                            {
                                if (o.ToString() != "")
                                {
                                    cmd.Parameters.AddWithValue("@p" + i.ToString(), o);
                                }
                                else
                                {
                                    cmd.Parameters.AddWithValue("@p" + i.ToString(), null);
                                }
                            }
                            else
                            {
                                cmd.Parameters.AddWithValue("@p" + i.ToString(), null);
                            }
                            i = i + 1;
                        }
                    }
                    r.ResultText = cmd.ExecuteNonQuery().ToString();
                    r.bError = false;
                    if (b_Commit == true)
                    {
                        trans.Commit();
                    }
                    if (bTrace == true)
                    {
                        SYSTEM_Logging.TraceLog(s_Query);
                    }

                }
                catch (System.Exception e)
                {
                    if (b_ShowMsgError == true)
                    {
                        MessageBox.Show("Ошибка выполнения запроса:" + System.Environment.NewLine + s_Query + System.Environment.NewLine + e.Message);
                    }
                    r.ErrorText = e.Message;
                    r.bError = true;

                    if (cmd.Parameters != null)
                    {
                        foreach (FbParameter parameter in cmd.Parameters)
                        {
                            SYSTEM_Logging.ErrorLog(parameter.ParameterName.ToString() + " : " + Convert.ToString(parameter.Value));
                        }
                    }

                    trans.Rollback();
                    SYSTEM_Logging.ErrorLog("ExecProcP. Ошибка выполнения запроса:" + System.Environment.NewLine + s_Query + System.Environment.NewLine + e.Message);
                }
                finally
                {
                    cmd.Dispose();
                    trans.Dispose();
                }
            }
            catch (System.Exception e)
            {
                if (b_ShowMsgError == true)
                {
                    MessageBox.Show(e.Message);
                }
                r.ErrorText = e.Message;
                r.bError = true;
                SYSTEM_Logging.ErrorLog(e.Message);
            }
            return r;
        }


        public void Commit()
        {
            FbTransaction trans = conn.getConnection().BeginTransaction();
            try
            {
                trans.Commit();
            }
            catch (System.Exception e)
            {
                trans.Rollback();
                SYSTEM_Logging.ErrorLog("Commit. Ошибка :" + e.Message);
            }
            finally
            {
                trans.Dispose();
            }
        }

        /// <summary>
        /// Runs a query and returns its rows: Data gets the first result table and DS the whole
        /// DataSet. On failure HasError and ErrorText are set and the returned object is not filled
        /// with rows. b_Commit defaults to false because this is meant for reads.
        /// </summary>
        public ResultData OpenSQLP(string s_Query, Object[] o_Param = null, Boolean b_Commit = false, bool b_ShowMsgError = true)
        {
            ResultData data = new ResultData();
            try
            {
                FbTransaction trans = conn.getConnection().BeginTransaction();
                FbCommand cmd = new FbCommand(s_Query, conn.getConnection());
                cmd.Transaction = trans;
                FbDataAdapter da = new FbDataAdapter();
                try
                {
                    int i = 1;

                    if (o_Param != null)
                    {
                        foreach (Object o in o_Param)
                        {
                            // Same binding rule as ExecSQLP, written as one condition: null, or
                            // anything whose ToString() is empty, is bound with a null value.
                            if (o != null && o.ToString() != "")
                            {
                                cmd.Parameters.AddWithValue("@p" + i.ToString(), o);
                            }
                            else
                            {
                                cmd.Parameters.AddWithValue("@p" + i.ToString(), null);
                            }
                            i = i + 1;
                        }
                    }
                    da.SelectCommand = cmd;
                    DataSet ds = new DataSet();
                    da.Fill(ds);
                    data.Data = ds.Tables[0];
                    data.DS = ds;

                    if (b_Commit == true)
                    {
                        trans.Commit();
                    }
                    if (bTrace == true)
                    {
                        SYSTEM_Logging.TraceLog(s_Query);
                    }
                }
                catch (System.Exception e)
                {
                    if (b_ShowMsgError == true)
                    {
                        MessageBox.Show("Ошибка выполнения запроса:" + System.Environment.NewLine + s_Query + System.Environment.NewLine + e.Message);
                    }

                    // The bound parameters are logged before the rollback, as in ExecSQLP, so the
                    // log has the values next to the failing query.
                    if (cmd.Parameters != null)
                    {
                        foreach (FbParameter parameter in cmd.Parameters)
                        {
                            SYSTEM_Logging.ErrorLog(parameter.ParameterName.ToString() + " : " + Convert.ToString(parameter.Value));
                        }
                    }

                    data.HasError = true;
                    data.ErrorText = e.Message;
                    trans.Rollback();
                    SYSTEM_Logging.ErrorLog("Ошибка выполнения запроса:" + System.Environment.NewLine + s_Query + System.Environment.NewLine + e.Message);
                }
                finally
                {
                    cmd.Dispose();
                    da.Dispose();
                    trans.Dispose();
                }
            }
            catch (System.Exception e)
            {
                if (b_ShowMsgError == true)
                {
                    MessageBox.Show(e.Message);
                }
                data.ErrorText = e.Message;
                data.HasError = true;
                SYSTEM_Logging.ErrorLog(e.Message);
            }
            return data;
        }

        /// <summary>
        /// Inserts values into the SQL text itself, not as bound parameters: each value replaces
        /// the next ":@" from the left. Example: "a = :@ and b = :@" with { "1", "2" } gives "a = 1
        /// and b = 2". Values beyond the last marker change nothing.
        /// </summary>
        private string prepareSQL(String s_Query, String[] o_Param)
        {
            if (o_Param != null)
            {
                foreach (String o in o_Param)
                {
                    // Each search starts again at the start of the text, so a value that itself
                    // contains ":@" would be found and replaced by the next value.
                    s_Query = this.ReplaceFirst(s_Query, ":@", o);
                }
            }
            return s_Query;
        }

        public string ReplaceFirst(string text, string search, string replace)
        {
            int pos = text.IndexOf(search);
            if (pos < 0)
            {
                return text;
            }
            return text.Substring(0, pos) + replace + text.Substring(pos + search.Length);
        }

        /// <summary>
        /// Runs psql through OpenSQLP, with its default of showing errors, and writes the first
        /// result table, with its schema, to the file pfn. Nothing here catches errors, so a
        /// failure while writing the file reaches the caller.
        /// </summary>
        public void SaveXML(string psql, Object[] pprm, string ptablename, string pfn)
        {
            ResultData res = OpenSQLP(psql, pprm);
            DataTable dt = res.Data;
            var sw = new System.IO.StringWriter();
            // The filled table belongs to the DataSet from OpenSQLP, so dt.DataSet is set.
            // Renaming it and the table sets the root and row element names in the XML.
            dt.DataSet.DataSetName = "JalrovanFieldData";
            dt.TableName = ptablename;
            // WriteSchema puts the schema inline, which lets LoadXML rebuild the table with
            // DataTable.ReadXml without a separate schema file.
            dt.WriteXml(sw, XmlWriteMode.WriteSchema, true);

            File.WriteAllText(pfn, sw.ToString());
        }

        /// <summary>
        /// Writes a whole table, optionally filtered, to a comma-separated file with a header row
        /// of column names.
        /// </summary>
        public void SaveCSV(string s_File, String s_Table, Int32 id_ = 0, String s_Where = "")
        {
            string s_Query = "select * from " + s_Table;
            string wherestr = "";
            // The id filter is added whenever id_ is positive, with or without s_Where.
            if (id_ > 0)
            {
                if (wherestr.Length > 0)
                {
                    wherestr += " and";
                }

                // Example: id_ 7 and s_Where "name = 'x'" give "select * from T where  id = 7 and
                // name = 'x'"; id_ 0 with an empty s_Where selects every row.
                wherestr = wherestr + " " + "id" + " = " + id_;
            }
            if (s_Where.Length > 0)
            {
                if (wherestr.Length > 0)
                {
                    wherestr += " and ";
                }

                // s_Where is pasted into the SQL as is, so it must be a valid condition on its
                // own.
                wherestr = wherestr + s_Where;
            }

            if (wherestr.Length > 0)
            {
                s_Query = s_Query + " where " + wherestr;
            }
            
            ResultData res = OpenSQLP(s_Query, null, false, true);
            DataTable results = res.Data;
            var stringBuilder = new StringBuilder();
            var columnNames = results.Columns.Cast<DataColumn>().Select(column => column.ColumnName);
            stringBuilder.AppendLine(string.Join(",", columnNames));

            foreach (DataRow row in results.Rows)
            {
                // Fields are written with ToString() and no quoting or escaping, so DBNull becomes
                // an empty field and values containing commas are not set apart.
                var fields = row.ItemArray.Select(field => field.ToString());
                stringBuilder.AppendLine(string.Join(",", fields));
            }
            // The file is encoded in code page 1251, not UTF-8; readers must use the same code
            // page.
            File.WriteAllText(s_File, stringBuilder.ToString(), Encoding.GetEncoding(1251));
        }

        /// <summary>
        /// Reads a table written by SaveXML. An empty NameTable returns Data as null; a missing
        /// file returns an empty table with that name.
        /// </summary>
        public ResultData LoadXML(string NameTable, string s_File)
        {
            ResultData res = new ResultData();

            DataTable dt = null;
            if (NameTable != "")
            {
                dt = new DataTable(NameTable);
                if (File.Exists(s_File))
                {
                    var sr = new System.IO.StringReader(File.ReadAllText(s_File));
                    // DataTable.ReadXml needs a schema, which SaveXML writes inline; XML without
                    // one cannot be loaded here.
                    dt.ReadXml(sr);
                }       
            }
          
            res.Data = dt;
            return res;
        }

        /// <summary>
        /// Загрузка CSV файла в DataTable
        /// </summary>
        /// <param name="NameTable"></param>
        /// <param name="s_File"></param>
        /// <returns></returns>
        public ResultData LoadCSV(string NameTable, string s_File)
        {                     
            // Loads a CSV file through the Jet text driver. An empty NameTable or a missing file
            // give the same results as in LoadXML.
            ResultData res = new ResultData();
            
            DataTable dt = null;

            if (NameTable != "")
            {
                dt = new DataTable(NameTable);
  
                if (File.Exists(s_File))
                {
                    String firstRowHasHeader = "No";
                    String tableName = string.Empty;
                    String directory = string.Empty;
                    String fileName = string.Empty;

                    directory = Path.GetDirectoryName(s_File);
                    fileName = Path.GetFileName(s_File);
                    // The Jet text driver treats the folder as the database and each file in it as
                    // a table, so the query names the file in brackets.
                    tableName = "SELECT * FROM [" + fileName + "]";

                    // HDR=Yes makes the driver use the first line as column names, matching the
                    // header line SaveCSV writes.
                    firstRowHasHeader = "Yes";

                    // The Jet 4.0 provider is available only to 32-bit processes, so this call
                    // needs the application to run as 32-bit.
                    using (OleDbConnection conn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + directory + ";Extended Properties=\"Text;HDR=" + firstRowHasHeader + "\""))
                    using (OleDbCommand codeCommand = new OleDbCommand(tableName, conn))
                    using (OleDbDataAdapter adapter = new OleDbDataAdapter(codeCommand))
                    {
                        // The named table made above is replaced by an unnamed one, so NameTable
                        // only decides whether the file is read.
                        dt = new DataTable();
                        adapter.Fill(dt);

                    }
                }
            }
          
            res.Data = dt;
            return res;
        }

        public bool IsTableExists(String pTableName)
        {            
            // Counts matching rows in RDB$RELATIONS and returns true when the query yields 1.
            // Unquoted names are stored in upper case, so pTableName must match that case. An
            // empty name is bound as null and the result is false.
            return (GetOneIdP("select case when count(1) > 0 then 1 else 0 end from RDB$RELATIONS r where r.RDB$RELATION_NAME = @p1", new Object[] { pTableName }).ToString() == "1") ? true : false;
        }

        /// <summary>
        /// Проверка на существование поля таблицы в БД
        /// </summary>
        /// <param name="pTableName"> Имя таблицы</param>
        /// <param name="pFieldName"> Имя поля </param>
        /// <returns></returns>
        public bool IsFieldExists(String pTableName, string pFieldName)
        {
            // Same check on RDB$RELATION_FIELDS, with pTableName and pFieldName bound as @p1 and
            // @p2. Both must match the stored case, and an empty argument makes the result false.
            return (GetOneIdP("select case when count(1) > 0 then 1 else 0 end from RDB$RELATION_FIELDS where RDB$RELATION_NAME = @p1 and rdb$field_name = @p2", 
                new Object[] { pTableName, pFieldName }).ToString() == "1") ? true : false;
        }

        /// <summary>
        /// Проверка на существоание связи в БД 
        /// </summary>
        /// <param name="pConstraintName"> Имя связи</param>
        /// <returns></returns>
        public bool IsConstraintExists(String pConstraintName, string pDeleteRule = "")
        {
            // An empty pDeleteRule matches any delete rule. Because ExecSQLP-style binding sends
            // "" as null, the any-rule branch tests the parameter for null.
            return (GetOneIdP("select case when count(1) > 0 then 1 else 0 end from RDB$REF_CONSTRAINTS where RDB$CONSTRAINT_NAME = @p1 and (RDB$DELETE_RULE = @p2 or cast(@p2 as varchar(255)) is null)",
                new Object[] { pConstraintName, pDeleteRule }).ToString() == "1") ? true : false;
        }
    }
}
