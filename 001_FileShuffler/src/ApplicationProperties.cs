/*
 * Persists and loads a fixed set of application settings as name/value text rows in the SQLite
 * params table. The constructor supplies defaults. GetApplicationProperties starts from those
 * defaults and overwrites each setting whose row exists with a non-null value, and AddUpdate
 * writes every property back inside one transaction. Integers and the copy-duplicates flag are
 * stored as text, so saving converts with ToString or "1"/"0" and loading converts back with
 * Convert.ToInt32 or a comparison with "1". Both methods open their own connection through
 * DbManager with its default password, so calls share no connection state.
 */
using System;
using System.Text;
using System.Data.SQLite;

namespace FileShuffler
{
    public class ApplicationProperties
    {
        /// <summary>
        /// These defaults stay in place whenever a settings row is missing or its value is null,
        /// because the loader only overwrites properties for rows it actually reads. "none" matches
        /// an id in BarcodeDisplayResultType.GetAll and "modified_date" matches a value in
        /// FileCopyOrderType.GetAll.
        /// </summary>
        public ApplicationProperties()
        {
            this.Automated_interval_seconds = 10;
            this.Months_old = 6;
            this.File_copy_delay_seconds = 1;
            this.Barcode_display_result_type = "none";
            this.CopyDuplicates = false;
            this.CopyOrder = "modified_date";
            this.BarcodeScannerIgnoreStart = 0;
            this.BarcodeScannerIgnoreEnd = 0;
        }
        public int Automated_interval_seconds { get; set; }

        public int Months_old { get; set; }

        public int File_copy_delay_seconds { get; set; }

        public string Barcode_display_result_type { get; set; }

        public string CopyOrder { get; set; }

        public bool CopyDuplicates { get; set; }

        public int BarcodeScannerIgnoreStart { get; set; }

        public int BarcodeScannerIgnoreEnd { get; set; }


        /// <summary>
        /// Writes all eight settings with one UPDATE each under a single transaction, returning
        /// true once committed and false if any step throws. Only UPDATE statements run, so a
        /// setting whose name has no row in params stays absent; the result reflects exceptions,
        /// not how many rows changed.
        /// </summary>
        public static bool AddUpdate(ApplicationProperties properties)
        {
            System.Data.SQLite.SQLiteTransaction tran = null;
            using (SQLiteConnection conn = DbManager.GetConnection(DbManager.GetDefaultPassword()))
            {
                try
                {
                    conn.Open();
                    // Every command below is bound to this transaction, so the eight writes commit
                    // together at the Commit call, and an exception before that point leaves none
                    // of them committed.
                    tran = conn.BeginTransaction();
                    using (SQLiteCommand command = new SQLiteCommand())
                    {
                        command.Transaction = tran;
                        command.CommandText = "UPDATE params SET value = @val WHERE name = 'automated_interval_seconds'";                        
                        command.Parameters.Add(new SQLiteParameter("@val", properties.Automated_interval_seconds.ToString()));
                        command.ExecuteNonQuery();
                    }
                    using (SQLiteCommand command = new SQLiteCommand())
                    {
                        command.Transaction = tran;
                        command.CommandText = "UPDATE params SET value = @val WHERE name = 'months_old'";
                        command.Parameters.Add(new SQLiteParameter("@val", properties.Months_old.ToString()));
                        command.ExecuteNonQuery();
                    }
                    using (SQLiteCommand command = new SQLiteCommand())
                    {
                        command.Transaction = tran;
                        command.CommandText = "UPDATE params SET value = @val WHERE name = 'file_copy_delay_seconds'";
                        command.Parameters.Add(new SQLiteParameter("@val", properties.File_copy_delay_seconds.ToString()));
                        command.ExecuteNonQuery();
                    }
                    using (SQLiteCommand command = new SQLiteCommand())
                    {
                        command.Transaction = tran;
                        command.CommandText = "UPDATE params SET value = @val WHERE name = 'display_barcode_result_type'";
                        command.Parameters.Add(new SQLiteParameter("@val", properties.Barcode_display_result_type));
                        command.ExecuteNonQuery();
                    }
                    using (SQLiteCommand command = new SQLiteCommand())
                    {
                        command.Transaction = tran;
                        command.CommandText = "UPDATE params SET value = @val WHERE name = 'copy_duplicates'";
                        // The flag is stored as "1" for true and "0" for false, the same text
                        // GetApplicationProperties compares against when loading.
                        if (properties.CopyDuplicates)
                        {
                            command.Parameters.Add(new SQLiteParameter("@val", "1"));
                        }
                        else
                        {
                            command.Parameters.Add(new SQLiteParameter("@val", "0"));
                        }
                        command.ExecuteNonQuery();
                    }
                    using (SQLiteCommand command = new SQLiteCommand())
                    {
                        command.Transaction = tran;
                        command.CommandText = "UPDATE params SET value = @val WHERE name = 'copy_order'";
                        command.Parameters.Add(new SQLiteParameter("@val", properties.CopyOrder));                     
                        command.ExecuteNonQuery();
                    }
                    using (SQLiteCommand command = new SQLiteCommand())
                    {
                        command.Transaction = tran;
                        command.CommandText = "UPDATE params SET value = @val WHERE name = 'barcode_scanner_ignore_start'";
                        command.Parameters.Add(new SQLiteParameter("@val", properties.BarcodeScannerIgnoreStart.ToString()));
                        command.ExecuteNonQuery();
                    }
                    using (SQLiteCommand command = new SQLiteCommand())
                    {
                        command.Transaction = tran;
                        command.CommandText = "UPDATE params SET value = @val WHERE name = 'barcode_scanner_ignore_end'";
                        command.Parameters.Add(new SQLiteParameter("@val", properties.BarcodeScannerIgnoreEnd.ToString()));
                        command.ExecuteNonQuery();
                    }
                    tran.Commit();
                    tran.Dispose();
                }
                catch (Exception ex)
                {
                    // The exception message is printed only when the connection reached the Open
                    // state; a failure while opening returns false without printing.
                    if (conn.State == System.Data.ConnectionState.Open)
                    {
                        Console.WriteLine(ex.Message);
                    }
                    return false;
                }
                finally
                {
                    // Runs after both the commit path and the catch path, releasing the
                    // transaction and the connection before the outer using block ends.
                    if (tran != null)
                    {
                        tran.Dispose();
                    }
                    conn.Close();
                    conn.Dispose();
                }
            }
            return true;
        }


        /// <summary>
        /// Always returns an object, even when the database cannot be read: any exception is
        /// printed and the result holds the defaults plus whatever rows were applied before the
        /// failure. Example: if months_old holds "abc", Convert.ToInt32 throws a FormatException,
        /// reading stops, and settings not yet reached keep their constructor defaults.
        /// </summary>
        public static ApplicationProperties GetApplicationProperties()
        {
            var properties = new ApplicationProperties();
            using (SQLiteConnection conn = DbManager.GetConnection(DbManager.GetDefaultPassword()))
            {
                try
                {
                    conn.Open();
                    // Only the eight known names are requested, so other rows in params are
                    // ignored; these names must stay in step with the UPDATE names in AddUpdate
                    // and the cases in the switch below.
                    StringBuilder sb = new StringBuilder("SELECT value,name FROM params " +
                        "WHERE name in ('automated_interval_seconds','months_old','file_copy_delay_seconds', 'display_barcode_result_type', 'copy_duplicates', 'copy_order', 'barcode_scanner_ignore_start', 'barcode_scanner_ignore_end')");
                    using (SQLiteCommand command = new SQLiteCommand())
                    {
                        command.Connection = conn;
                        command.CommandText = sb.ToString();
                        using (SQLiteDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // A null value leaves the property at its default instead of
                                // reaching GetString.
                                if (!reader.IsDBNull(reader.GetOrdinal("value")))
                                {
                                    // Rows arrive in whatever order SQLite returns them; each one
                                    // sets a single property, so order does not matter, and a name
                                    // matching no case is skipped.
                                    switch (reader.GetString(reader.GetOrdinal("name")))
                                    {
                                        case "automated_interval_seconds":
                                            properties.Automated_interval_seconds = Convert.ToInt32(reader.GetString(reader.GetOrdinal("value")));
                                            break;
                                        case "months_old":
                                            properties.Months_old = Convert.ToInt32(reader.GetString(reader.GetOrdinal("value")));
                                            break;
                                        case "file_copy_delay_seconds":
                                            properties.File_copy_delay_seconds = Convert.ToInt32(reader.GetString(reader.GetOrdinal("value")));
                                            break;
                                        case "display_barcode_result_type":
                                            properties.Barcode_display_result_type = reader.GetString(reader.GetOrdinal("value"));
                                            break;
                                        case "copy_duplicates":
                                            // Any text other than exactly "1", such as "true",
                                            // loads as false.
                                            if (reader.GetString(reader.GetOrdinal("value")) == "1")
                                            {
                                                properties.CopyDuplicates = true;
                                            }
                                            else
                                            {
                                                properties.CopyDuplicates = false;
                                            }
                                            break;
                                        case "copy_order":
                                            properties.CopyOrder = reader.GetString(reader.GetOrdinal("value"));
                                            break;
                                        case "barcode_scanner_ignore_start":
                                            properties.BarcodeScannerIgnoreStart = Convert.ToInt32(reader.GetString(reader.GetOrdinal("value")));
                                            break;
                                        case "barcode_scanner_ignore_end":
                                            properties.BarcodeScannerIgnoreEnd = Convert.ToInt32(reader.GetString(reader.GetOrdinal("value")));
                                            break;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
                finally
                {
                    conn.Close();
                }
            }
            return properties;
        }

    }
}
