/*
 * Runs the MySQL stored procedure named by an eSP value and binds each public property of the item
 * as a parameter. Each call opens its own connection from DbMySQL.ConnectionString(""), so the ini
 * is read again every time. Set and Get share Command, so the procedure always receives one
 * parameter per property of T, unset ones included.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using MySql.Data.MySqlClient;

namespace JalreRia.LIB
{
    public enum eSP { IOT_GET, IOT_SET, IOT_SET2 }

    /// <summary>
    /// Calls the stored procedure that eSP names, with one parameter p_NAME per public member of T.
    /// </summary>
    public static class DXProc
    {
        /// <summary>
        /// Returns the affected rows, 0 when the call fails.
        /// </summary>
        public static int Set<T>(eSP sp, T item)
        {
            try
            {
                using (MySqlConnection conn = new MySqlConnection(DbMySQL.ConnectionString("")))
                using (MySqlCommand cmd = Command(conn, sp, item))
                {
                    conn.Open();
                    // ConnectionString runs inside the try, so a missing or non-numeric PORT in
                    // the ini lands in the catch below along with connection and SQL errors.
                    return cmd.ExecuteNonQuery();
                }
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns a List of T filled from the result's columns by member name, or the exception.
        /// </summary>
        public static object Get<T>(eSP sp, T item) where T : new()
        {
            try
            {
                List<T> rows = new List<T>();
                using (MySqlConnection conn = new MySqlConnection(DbMySQL.ConnectionString("")))
                using (MySqlCommand cmd = Command(conn, sp, item))
                {
                    conn.Open();
                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            T row = new T();
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                // Properties are matched to columns by exact, case-sensitive name.
                                // A column with no property of that name is skipped, and a NULL
                                // value leaves the property at its default.
                                PropertyInfo member = typeof(T).GetProperty(reader.GetName(i));
                                if (member != null && !reader.IsDBNull(i))
                                    member.SetValue(row, Convert.ChangeType(reader.GetValue(i), member.PropertyType));
                            }
                            rows.Add(row);
                        }
                    }
                }
                return rows;
            }
            catch (Exception ex)
            {
                // The exception is returned rather than thrown, so callers tell success apart by
                // checking for List<T>, as the tests do.
                return ex;
            }
        }

        private static MySqlCommand Command<T>(MySqlConnection conn, eSP sp, T item)
        {
            // The enum member's name is the procedure name; for example, eSP.IOT_SET calls
            // IOT_SET.
            MySqlCommand cmd = new MySqlCommand(sp.ToString(), conn);
            cmd.CommandType = CommandType.StoredProcedure;
            foreach (PropertyInfo member in typeof(T).GetProperties())
                cmd.Parameters.AddWithValue("p_" + member.Name, member.GetValue(item) ?? DBNull.Value);
            return cmd;
        }
    }
}
