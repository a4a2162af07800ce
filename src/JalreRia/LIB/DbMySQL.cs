/*
 * Builds MySQL connection strings from the ini's DATABASE section and runs raw SQL text against
 * them, opening and closing a connection for each call.
 */
using System;
using System.Text;
using MySql.Data.MySqlClient;

namespace JalreRia.LIB
{
    public static class DbMySQL
    {
        /// <summary>
        /// The connection string from the ini's DATABASE keys; "" names the ini's TABLE database.
        /// </summary>
        public static string ConnectionString(string database)
        {
            // One builder with a capacity of 255 is reused for every key. GetEnv clears and
            // refills it on each call, so any value longer than 255 characters is cut.
            StringBuilder lpstr = new StringBuilder(255);
            MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder();
            Env.GetEnv("DATABASE", "IP", lpstr);
            builder.Server = lpstr.ToString();
            Env.GetEnv("DATABASE", "PORT", lpstr);
            // uint.Parse throws for an empty or non-numeric PORT. Callers such as mDML and DXProc
            // call this inside their try, so the error shows up as their failure result.
            builder.Port = uint.Parse(lpstr.ToString());
            Env.GetEnv("DATABASE", "ACCOUNT", lpstr);
            builder.UserID = lpstr.ToString();
            Env.GetEnv("DATABASE", "PASSWORD", lpstr);
            builder.Password = lpstr.ToString();
            Env.GetEnv("DATABASE", "TABLE", lpstr);
            builder.Database = database == "" ? lpstr.ToString() : database;
            builder.CharacterSet = "utf8mb4";
            return builder.ConnectionString;
        }

        /// <summary>
        /// Runs the SQL and returns the affected row count (the scalar when isScalar), 0 on failure.
        /// </summary>
        public static object mDML(string sql, bool isScalar, string database)
        {
            try
            {
                using (MySqlConnection conn = new MySqlConnection(ConnectionString(database)))
                using (MySqlCommand cmd = new MySqlCommand(sql, conn))
                {
                    conn.Open();
                    // ExecuteScalar gives the first column of the first row, or null when there
                    // are no rows. Callers convert the returned object, for example with
                    // Convert.ToInt32.
                    return isScalar ? cmd.ExecuteScalar() : cmd.ExecuteNonQuery();
                }
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }
}
