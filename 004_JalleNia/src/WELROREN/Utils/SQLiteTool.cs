/*
 * Wraps one SQLite database file behind a connection string and offers helpers for queries,
 * non-query commands, and inserts that report the new row id. An instance holds only the
 * connection string. Methods without a connection argument open their own connection and close it
 * before returning. Overloads that take an SQLiteConnection run on it as given and never open or
 * close it, so the caller manages its lifetime. Most errors are caught and turned into a default
 * result (an empty table or string, false, 0 or -1); ExecQuery with a connection rethrows instead.
 * Statements run as plain text with no parameters, so every value must already be written into the
 * SQL string.
 */
using System;
using System.Data.SQLite;
using System.Data;
using JalleNia.CloudFamily.Utils;
using System.IO;
using System.Windows.Forms;

namespace WELROREN.Utils
{
    public class SQLiteTool
    {
        /// <summary>
        /// Each constructor sets this once, and it is reused for every connection the instance
        /// opens.
        /// </summary>
        private string connStr;

        public SQLiteTool(string dbFile)
        {
            // The caller's path is used as given, and no check that the file exists is made here.
            connStr = string.Format("Data Source={0};version=3;New=False;Compress=True;", dbFile);
        }

        public SQLiteTool()
        {
            string dbSqlite = "材料定额.db";
            // The file name is fixed and resolved under Product.DataLocation.
            string sqlitefilePath = Path.Combine(Product.DataLocation, dbSqlite);
            if (!File.Exists(sqlitefilePath))
            {
                File.Copy(Path.Combine(Product.DataLocation, dbSqlite), sqlitefilePath);
            }
            connStr = string.Format("Data Source={0};version=3;New=False;Compress=True;", sqlitefilePath);
        }
        /// <summary>
        /// 用户数据库
        /// </summary>
        /// <param name="types"></param>
        public SQLiteTool(int types)
        {
            string dbSqlite = "";
            string sqlitefilePath = Path.Combine(Product.UserDbDir, dbSqlite);
            connStr = string.Format("Data Source={0};version=3;New=False;Compress=True;", sqlitefilePath);
        }
        /// <summary>
        /// 返回连接
        /// </summary>
        /// <returns></returns>
        public SQLiteConnection getConn()
        {
            // This returns a new connection that is not yet opened; the caller opens and closes
            // it, and can pass it to the connection overloads to run several statements on one
            // connection.
            return new SQLiteConnection(connStr);
        }
        /// <summary>
        /// 功能说明：执行sql语句返回数据集
        /// </summary>
        /// <param name="sql">查询sql语句</param>
        /// <returns>返回查询的DataTable结果集</returns>
        public DataTable ExecQuery(string sql)
        {
            DataTable returndt = new DataTable();
            // The connection is opened outside the try, so a failure to open reaches the caller
            // instead of producing an empty table.
            SQLiteConnection cnn = new SQLiteConnection(connStr);
            cnn.Open();
            try
            {
                SQLiteDataAdapter dataAdapter = new SQLiteDataAdapter(sql, cnn);
                dataAdapter.Fill(returndt);
            }
            catch (Exception ex)
            {
                // After an error the table comes back empty, or holding the rows Fill loaded
                // before the failure, and no exception reaches the caller.
                string e = ex.Message;
            }
            finally
            {
                cnn.Close();
            }
            return returndt;
        }
        /// <summary>
        /// This runs on the caller's connection without opening or closing it and, unlike the other
        /// overload, rethrows any error.
        /// </summary>
        public DataTable ExecQuery(SQLiteConnection cnn, string sql)
        {
            DataTable returndt = new DataTable();

            try
            {
                SQLiteDataAdapter dataAdapter = new SQLiteDataAdapter(sql, cnn);
                dataAdapter.Fill(returndt);
            }
            catch (Exception ex)
            {
                string e = ex.Message;
                throw ex;
            }
            finally
            {

            }
            return returndt;
        }
        /// <summary>
        /// 获取查询结果的第一列，第一行 
        /// </summary>
        /// <param name="sql">查询sql语句</param>
        /// <returns>返回查询结果第一列，第一行的值</returns>
        public string GetOneString(string sql)
        {
            string result = "";
            // Because this goes through ExecQuery, a failed query yields an empty string just as
            // an empty result does.
            DataTable dtResult = ExecQuery(sql);
            if (dtResult != null && dtResult.Rows.Count > 0)
            {
                // DBNull becomes an empty string, and any other value goes through
                // Convert.ToString; for example, an integer 42 gives "42".
                result = Convert.ToString(dtResult.Rows[0][0] == DBNull.Value ? "" : dtResult.Rows[0][0]);
            }
            return result;
        }



        /// <summary>
        /// 功能说明：执行不带参数的sql语句，返回是否有记录受影响
        /// </summary>
        /// <param name="sqlStr">数据库操作语句</param>
        /// <returns></returns>
        public bool ExecuteCommand(string sqlStr)
        {
            SQLiteConnection cnn = new SQLiteConnection(connStr);
            cnn.Open();
            try
            {
                SQLiteCommand command = new SQLiteCommand(cnn);
                command.CommandText = sqlStr;
                command.CommandType = CommandType.Text;
                // This is true only when at least one row changed, so an UPDATE that matches
                // nothing returns false, the same as an error.
                if (command.ExecuteNonQuery() > 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                string e = ex.Message;
                return false;
            }
            finally
            {
                cnn.Close();
            }
        }
        /// <summary>
        /// 功能说明：执行不带参数的sql语句，返回自动生成的主键
        /// </summary>
        /// <param name="sqlStr">数据库操作语句</param>
        /// <returns></returns>
        public int ExecuteCommandGenId(string sqlStr)
        {
            // The result stays 0 when no row is affected or an error occurs, so 0 means no id was
            // obtained.
            int resultId = 0;
            SQLiteConnection cnn = new SQLiteConnection(connStr);
            cnn.Open();
            try
            {
                SQLiteCommand command = new SQLiteCommand(cnn);
                command.CommandText = sqlStr;
                command.CommandType = CommandType.Text;
                if (command.ExecuteNonQuery() > 0)
                {
                    DataTable dtResult = new DataTable();
                    // This runs on the same open connection right after the statement, because
                    // last_insert_rowid is tracked per connection and a fresh connection would not
                    // see this insert.
                    string strsql = "select last_insert_rowid();";//返回自动生成的主键
                    SQLiteDataAdapter dataAdapter = new SQLiteDataAdapter(strsql, cnn);
                    dataAdapter.Fill(dtResult);
                    if (dtResult != null && dtResult.Rows.Count > 0)
                    {
                        // A NULL id would reach Convert.ToInt32(""), throw, and end in the catch,
                        // which returns 0.
                        resultId = Convert.ToInt32(dtResult.Rows[0][0] == DBNull.Value ? "" : dtResult.Rows[0][0]);
                    }
                }
                return resultId;
            }
            catch (Exception ex)
            {
                string e = ex.Message;
                return resultId;
            }
            finally
            {
                cnn.Close();
            }
        }
        /// <summary>
        /// 功能说明：执行不带参数的sql语句，返回是否有记录受影响
        /// </summary>
        /// <param name="sqlStr">数据库操作语句</param>
        /// <returns></returns>
        public bool ExecuteCommand(string sqlStr, SQLiteConnection cnn)
        {
            // The caller's connection must already be open and is left open afterwards; a closed
            // connection makes the command throw, and that is caught and returned as false.
            try
            {
                SQLiteCommand command = new SQLiteCommand(cnn);
                command.CommandText = sqlStr;
                command.CommandType = CommandType.Text;
                if (command.ExecuteNonQuery() > 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                string e = ex.Message;
                return false;
            }
            finally
            {

            }
        }
        /// <summary>
        /// 功能说明：执行不带参数的插入语句，返回是否成功及新记录主键
        /// </summary>
        /// <param name="sqlStr">数据库操作语句</param>
        /// <returns></returns>
        public bool InsertData(string sqlStr, SQLiteConnection cnn, ref int newId)
        {
            // -1 marks no id, and the finally block copies resultId into newId on every path, so
            // newId is -1 after a failure or when no row was inserted.
            int resultId = -1;
            try
            {
                SQLiteCommand command = new SQLiteCommand(cnn);
                command.CommandText = sqlStr;
                command.CommandType = CommandType.Text;
                if (command.ExecuteNonQuery() > 0)
                {
                    // The same command object and connection run the id query, so
                    // LAST_INSERT_ROWID refers to the row this statement just inserted.
                    command.CommandText = "SELECT LAST_INSERT_ROWID()";
                    SQLiteDataReader rs = command.ExecuteReader();
                    if (rs.Read())
                    {
                        resultId = Convert.ToInt32(rs[0]);
                    }
                    // Success is reported even if the reader returns no row, in which case newId
                    // stays -1.
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                string e = ex.Message;
                return false;
            }
            finally
            {
                newId = resultId;
            }
        }
        /// <summary>
        /// 功能说明：执行不带参数的插入语句，返回是否成功及新记录主键
        /// </summary>
        /// <param name="sqlStr">数据库操作语句</param>
        /// <returns></returns>
        public bool InsertData(string sqlStr, ref int newId)
        {
            // This matches the connection overload but uses its own connection; newId is assigned
            // in finally before the connection is closed.
            int resultId = -1;
            SQLiteConnection cnn = new SQLiteConnection(connStr);
            cnn.Open();
            try
            {
                SQLiteCommand command = new SQLiteCommand(cnn);
                command.CommandText = sqlStr;
                command.CommandType = CommandType.Text;
                if (command.ExecuteNonQuery() > 0)
                {
                    command.CommandText = "SELECT LAST_INSERT_ROWID()";
                    SQLiteDataReader rs = command.ExecuteReader();
                    if (rs.Read())
                    {
                        resultId = Convert.ToInt32(rs[0]);
                    }
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                string e = ex.Message;
                return false;
            }
            finally
            {
                newId = resultId;
                cnn.Close();
            }
        }
        /// <summary>
        /// 功能说明：执行不带参数的插入语句，返回是否成功
        /// </summary>
        /// <param name="sqlStr">数据库操作语句</param>
        /// <returns></returns>
        public bool InsertData(string sqlStr)
        {
            int resultId = -1;
            SQLiteConnection cnn = new SQLiteConnection(connStr);
            cnn.Open();
            try
            {
                SQLiteCommand command = new SQLiteCommand(cnn);
                command.CommandText = sqlStr;
                command.CommandType = CommandType.Text;
                // The result is true when the statement changed at least one row, and any error
                // gives false.
                if (command.ExecuteNonQuery() > 0)
                {
                    command.CommandText = "SELECT LAST_INSERT_ROWID()";
                    SQLiteDataReader rs = command.ExecuteReader();
                    if (rs.Read())
                    {
                        resultId = Convert.ToInt32(rs[0]);
                    }
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                string e = ex.Message;
                return false;
            }
            finally
            {
                // The connection is closed on every path, including after an error.
                cnn.Close();
            }
        }
    }
}
