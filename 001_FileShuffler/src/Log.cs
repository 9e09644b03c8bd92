/*
 * Writes and queries the run log in the SQLite table logs. Each row records a source name, a
 * target name, a note and the rule involved. Add serializes writers through a static Mutex and
 * hands out transaction ids so that several entries can share one id. Search builds its WHERE
 * clause from whichever filters are given, and DeleteEntriesOlderThan prunes by date. Each method
 * opens and closes its own connection from DbManager and prints exceptions instead of throwing.
 * Created is stored as fourteen-digit text from year to second, and both Search and
 * DeleteEntriesOlderThan compare against that text.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Threading;
using System.Globalization;

namespace FileShuffler
{
    public class Log
    {
        /// <summary>
        /// Rule_Id -1 marks an entry not tied to a rule. Transaction_Id 0 tells Add to allocate a
        /// new transaction id.
        /// </summary>
        public Log()
        {
            this.Rule_Id = -1;
            this.From = "";
            this.To = "";
            this.Note = "";
            this.Transaction_Id = 0;
        }
        public Log(int rule_id)
        {
            this.Rule_Id = rule_id;
            this.From = "";
            this.To = "";
            this.Note = "";
            this.Transaction_Id = 0;
        }
        public int Id { get; set; }
        public int Rule_Id { get; set; }
        public int Transaction_Id { get; set; }
        public string From { get; set; }
        public string To { get; set; }
        public string Note { get; set; }
        /// <summary>
        /// Only Search fills Created. Add ignores this property and stores the current local time.
        /// </summary>
        public DateTime Created { get; set; }

        /// <summary>
        /// The mutex is unnamed, so it orders callers only within this process. Add waits on it
        /// before opening the connection and releases it after closing, so transaction-id
        /// allocation and inserts from different threads do not interleave.
        /// </summary>
        private static Mutex mutexLog = new Mutex();
        public static Log Add(Log log)
        {
            mutexLog.WaitOne();
            SQLiteTransaction sqlite_transaction = null;
            using (SQLiteConnection conn = DbManager.GetConnection(DbManager.GetDefaultPassword()))
            {
                try
                {
                    conn.Open();
                    sqlite_transaction = conn.BeginTransaction();

                    // 0 asks for a new transaction id, one more than the largest stored: a stored
                    // maximum of 41 gives 42. On an empty table MAX is NULL and NULL+1 stays NULL,
                    // so Transaction_Id remains 0.
                    if (log.Transaction_Id == 0)
                    {
                        using (SQLiteCommand comm = new SQLiteCommand())
                        {
                            comm.Connection = conn;
                            comm.CommandText = "SELECT MAX(transaction_id)+1 as next_val FROM logs";
                            using (SQLiteDataReader reader = comm.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    if (!reader.IsDBNull(reader.GetOrdinal("next_val")))
                                    {
                                        log.Transaction_Id = reader.GetInt32(reader.GetOrdinal("next_val"));
                                    }
                                }
                            }
                            comm.Dispose();
                        }
                    }

                    // The returned log carries its transaction id. A caller can pass that id into
                    // later Add calls to group entries under the same id.
                    using (SQLiteCommand comm = new SQLiteCommand())
                    {
                        comm.Transaction = sqlite_transaction;
                        comm.CommandText = "INSERT INTO logs ( rule_id, fromFilename, toFilename, note, transaction_id, created ) " +
                                           " values ( @rule_id, @fromFilename, @toFilename, @note, @trans_id, @date ) ";
                        comm.Parameters.Add(new SQLiteParameter("@rule_id", log.Rule_Id));
                        comm.Parameters.Add(new SQLiteParameter("@fromFilename", log.From));
                        comm.Parameters.Add(new SQLiteParameter("@toFilename", log.To));
                        comm.Parameters.Add(new SQLiteParameter("@note", log.Note));
                        comm.Parameters.Add(new SQLiteParameter("@trans_id", log.Transaction_Id));
                        // Stores local time as yyyyMMddHHmmss text. At this fixed width, text
                        // order matches time order, which the ORDER BY in Search relies on.
                        comm.Parameters.Add(new SQLiteParameter("@date", DateTime.Now.ToString("yyyyMMddHHmmss")));
                        comm.ExecuteNonQuery();
                        comm.Dispose();
                    }

                    using (SQLiteCommand comm = new SQLiteCommand("select last_insert_rowid()", conn))
                    {
                        log.Id = Convert.ToInt32((Int64)comm.ExecuteScalar());
                        comm.Dispose();
                    }

                    sqlite_transaction.Commit();
                    sqlite_transaction.Dispose();
                }
                catch (Exception er)
                {
                    // A failure before Open succeeded is not printed. In either case the log is
                    // returned with whatever ids were set before the failure.
                    if (conn.State == System.Data.ConnectionState.Open)
                    {
                        Console.WriteLine(er.Message);
                    }
                }
                finally
                {
                    if (sqlite_transaction != null)
                    {
                        sqlite_transaction.Dispose();
                    }
                    conn.Close();
                    conn.Dispose();
                }
            }
            // ReleaseMutex must run on the thread that called WaitOne. That holds here because the
            // whole method runs on one thread.
            mutexLog.ReleaseMutex();
            return log;
        }

        /// <summary>
        /// Returns log entries newest first, filtered by any mix of a date range, a text, rule ids
        /// and transaction ids. An empty string or an empty list means no filter for that part.
        /// </summary>
        public static List<Log> Search(string date1, string date2, string text, List<int> rule_ids, List<int> transaction_ids)
        {
            List<Log> logs = new List<Log>();

            using (SQLiteConnection conn = DbManager.GetConnection(DbManager.GetDefaultPassword()))
            {
                try
                {
                    conn.Open();
                    StringBuilder sc = new StringBuilder("SELECT * FROM logs ");
                    bool wh = false;
                    // The range applies only when both bounds are non-empty. CAST to decimal
                    // compares the fourteen-digit text as numbers, so a start bound ending in
                    // 000000 and an end bound ending in 235959 cover whole days.
                    if (date1 != "" && date2 != "")
                    {
                        wh = true;
                        sc.Append("WHERE CAST(created as decimal) between @d1 AND @d2 ");
                        if (text != "")
                        {
                            sc.Append("AND (lower(fromFilename) LIKE @from OR lower(note) LIKE @note) ");
                        }
                    }
                    else
                    {
                        // Without a date range, the text filter opens the WHERE clause, and wh
                        // records that later filters must begin with AND.
                        if (text != "")
                        {
                            if (wh)
                            {
                                sc.Append("AND (lower(fromFilename) LIKE @from OR lower(note) LIKE @note) ");
                            }
                            else
                            {
                                sc.Append("WHERE (lower(fromFilename) LIKE @from OR lower(note) LIKE @note) ");
                            }
                            wh = true;
                        }
                    }
                    // Rule ids are integers joined into the SQL, e.g. "in ( 3,7) ".
                    if (rule_ids.Count > 0)
                    {
                        StringBuilder rids = new StringBuilder();
                        foreach (int id in rule_ids)
                        {
                            if (rids.Length != 0)
                            {
                                rids.Append(",");
                            }
                            rids.Append(id);
                        }
                        // wh picks AND or WHERE so that the clause stays valid whatever filters
                        // came before.
                        if (wh)
                        {
                            sc.Append("AND rule_id in ( " + rids.ToString() + ") ");
                        }
                        else
                        {
                            sc.Append("WHERE rule_id in ( " + rids.ToString() + ") ");
                        }
                        wh = true;
                    }
                    // Transaction ids are joined the same way as rule ids. wh is not updated
                    // afterwards because no filter follows.
                    if (transaction_ids.Count > 0)
                    {
                        StringBuilder tids = new StringBuilder();
                        foreach (int id in transaction_ids)
                        {
                            if (tids.Length != 0)
                            {
                                tids.Append(",");
                            }
                            tids.Append(id);
                        }
                        if (wh)
                        {
                            sc.Append("AND transaction_id in ( " + tids.ToString() + ") ");
                        }
                        else
                        {
                            sc.Append("WHERE transaction_id in ( " + tids.ToString() + ") ");
                        }
                    }
                    sc.Append(" ORDER BY Created desc");
                    using (SQLiteCommand comm = new SQLiteCommand())
                    {
                        comm.Connection = conn;
                        comm.CommandText = sc.ToString();
                        // Parameters are added only where the matching placeholder was appended
                        // above, so these conditions must mirror the ones that built the SQL.
                        if (date1 != "" && date2 != "")
                        {
                            comm.Parameters.Add(new SQLiteParameter("@d1", date1));
                            comm.Parameters.Add(new SQLiteParameter("@d2", date2));
                            if (text != "")
                            {
                                // The text is trimmed and lowercased to match lower() in the SQL,
                                // then wrapped in % for a substring match, e.g. " Report " becomes
                                // %report%. The emptiness test uses the untrimmed text, so an
                                // all-space text becomes %% and matches every non-NULL value.
                                comm.Parameters.Add(new SQLiteParameter("@from", "%" + text.Trim().ToLower() + "%"));
                                comm.Parameters.Add(new SQLiteParameter("@note", "%" + text.Trim().ToLower() + "%"));
                            }
                        }
                        else
                        {
                            if (text != "")
                            {
                                comm.Parameters.Add(new SQLiteParameter("@from", "%" + text.Trim().ToLower() + "%"));
                                comm.Parameters.Add(new SQLiteParameter("@note", "%" + text.Trim().ToLower() + "%"));
                            }
                        }
                        using (SQLiteDataReader reader = comm.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // Rows with a NULL id are skipped. toFilename, fromFilename and
                                // note are read without NULL checks; a NULL in any of them throws,
                                // the catch below ends the read, and the entries collected so far
                                // are returned.
                                Log fc = new Log();
                                // Id
                                if (!reader.IsDBNull(reader.GetOrdinal("id")))
                                {
                                    fc.Id = reader.GetInt32(reader.GetOrdinal("id"));
                                    
                                    // Rule Id
                                    if (!reader.IsDBNull(reader.GetOrdinal("rule_id")))
                                    {
                                        fc.Rule_Id = reader.GetInt32(reader.GetOrdinal("rule_id"));
                                    }

                                    // Transaction Id
                                    if (!reader.IsDBNull(reader.GetOrdinal("transaction_id")))
                                    {
                                        fc.Transaction_Id = reader.GetInt32(reader.GetOrdinal("transaction_id"));
                                    }

                                    // To file
                                    fc.To = reader.GetString(reader.GetOrdinal("toFilename"));

                                    // From file
                                    fc.From = reader.GetString(reader.GetOrdinal("fromFilename"));
                                    
                                    // Note
                                    fc.Note = reader.GetString(reader.GetOrdinal("note"));

                                    // Created
                                    try
                                    {
                                        // A created value not in yyyyMMddHHmmss form leaves
                                        // Created at DateTime.MinValue instead of dropping the
                                        // row.
                                        fc.Created = DateTime.ParseExact(reader.GetString(reader.GetOrdinal("created")), "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
                                    }
                                    catch (Exception)
                                    {
                                        fc.Created = new DateTime();
                                    }

                                    logs.Add(fc);
                                }
                            }
                        }
                        comm.Dispose();
                    }
                }
                catch (Exception er)
                {
                    // Any failure returns the entries gathered so far, often none. A null id list
                    // fails here before any query runs.
                    Console.WriteLine(er.Message);
                }
                finally
                {
                    conn.Close();
                }
                conn.Dispose();
            }
            return logs;
        }

        /// <summary>
        /// Deletes, in one transaction, every entry whose leading substring of created compares as
        /// text below date. date should therefore use the same leading digit layout as created,
        /// year then month then day.
        /// </summary>
        public static void DeleteEntriesOlderThan(string date)
        {
            SQLiteTransaction sqlite_transaction = null;
            using (SQLiteConnection conn = DbManager.GetConnection(DbManager.GetDefaultPassword()))
            {
                try
                {
                    conn.Open();
                    sqlite_transaction = conn.BeginTransaction();
                    using (SQLiteCommand comm = new SQLiteCommand())
                    {
                        comm.Transaction = sqlite_transaction;
                        comm.CommandText = "DELETE FROM logs WHERE substr(created,0,9) < @date";
                        comm.Parameters.Add(new SQLiteParameter("@date", date));
                        comm.ExecuteNonQuery();
                        comm.Dispose();
                    }
                    sqlite_transaction.Commit();
                    sqlite_transaction.Dispose();
                }
                catch (Exception er)
                {
                    // As in Add, a failure before Open is not printed. The uncommitted transaction
                    // is disposed in finally, so nothing is deleted.
                    if (conn.State == System.Data.ConnectionState.Open)
                    {
                        Console.WriteLine(er.Message);
                    }
                }
                finally
                {
                    if (sqlite_transaction != null)
                    {
                        sqlite_transaction.Dispose();
                    }
                    conn.Close();
                    conn.Dispose();
                }
            }
        }
    }
}
