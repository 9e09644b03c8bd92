/*
 * Stores and loads the folder actions attached to a rule in the SQLite table actionTypes, one row
 * per action. Each public method opens its own connection from DbManager with the default
 * password, runs its statements and closes that connection, so no connection is shared between
 * calls. An Id of -1 marks an action not yet saved: AddUpdate inserts it and writes the new row id
 * back into the same object, while any other Id updates the existing row. Errors are caught and
 * printed to the console instead of being thrown, so callers get an empty or partial list, an
 * unchanged object or true.
 */
using System;
using System.Text;
using System.IO;
using System.Collections.Generic;
using System.Data.SQLite;

namespace FileShuffler
{
    /// <summary>
    /// One action of a rule: which MoveType to apply, the target Folder, an optional
    /// Action_filename and what to do when the target file already exists.
    /// </summary>
    public class ActionType
    {
        /// <summary>
        /// The parameterless form leaves Type as a bare MoveType with Id -1 and scans no folder.
        /// FileExistsAction defaults to "rename", and Id -1 marks the action as unsaved.
        /// </summary>
        public ActionType()
        {
            this.Id = -1;
            this.Rule_id = 0;
            StringBuilder sb = new StringBuilder(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location));
            sb.Append(@"\Actions");
            this.Type = new MoveType();
            this.Folder = "";
            this.FileExistsAction = "rename";
            this.Action_filename = "";
        }
        /// <summary>
        /// Builds the Actions path beside the running assembly, e.g. an assembly in C:\App gives
        /// C:\App\Actions. MoveType(true, ...) then lists that folder's .jhdr files and takes the
        /// first built-in entry, Id 1. If the folder does not exist, Directory.GetFiles throws, and
        /// so does this constructor.
        /// </summary>
        public ActionType(int rule_id)
        {
            this.Id = -1;
            this.Rule_id = rule_id;
            StringBuilder sb = new StringBuilder(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location));
            sb.Append(@"\Actions");
            this.Type = new MoveType(true, sb.ToString());
            this.Folder = "";
            this.FileExistsAction = "rename";
            this.Action_filename = "";
        }

        public int Id { get; set; }
        public int Rule_id { get; set; }
        public MoveType Type { get; set; }
        public string Folder { get; set; }
        public string Action_filename { get; set; }
        public string FileExistsAction { get; set; }

        /// <summary>
        /// Returns the actions of one rule sorted by folder. Each row goes through the rule_id
        /// constructor, so every row read costs one scan of the Actions folder. Rows whose id is
        /// NULL are skipped.
        /// </summary>
        public static List<ActionType> GetByRuleID(int rule_id)
        {
            List<ActionType> actionTypes = new List<ActionType>();
            using (SQLiteConnection conn = DbManager.GetConnection(DbManager.GetDefaultPassword()))
            {
                try
                {
                    conn.Open();
                    using (SQLiteCommand comm = new SQLiteCommand())
                    {
                        comm.Connection = conn;
                        comm.CommandText = "SELECT * FROM actionTypes WHERE rule_id = @rule_id order by folder";
                        comm.Parameters.Add(new SQLiteParameter("@rule_id", rule_id));
                        using (SQLiteDataReader reader = comm.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                ActionType ft = new ActionType(rule_id);
                                if (!reader.IsDBNull(reader.GetOrdinal("id")))
                                {
                                    ft.Id = reader.GetInt32(reader.GetOrdinal("id"));

                                    // Only Type.Id is taken from the row. The other MoveType
                                    // fields keep the values the constructor gave them.
                                    if (!reader.IsDBNull(reader.GetOrdinal("moveTypeID")))
                                    {
                                        ft.Type.Id = reader.GetInt32(reader.GetOrdinal("moveTypeID"));
                                    }

                                    // A NULL FileExistsAction keeps the "rename" default.
                                    if (!reader.IsDBNull(reader.GetOrdinal("FileExistsAction")))
                                    {
                                        ft.FileExistsAction = reader.GetString(reader.GetOrdinal("FileExistsAction"));
                                    }

                                    // Folder
                                    ft.Folder = reader.GetString(reader.GetOrdinal("folder"));
                                    // The folder above is read without a NULL check. A NULL folder
                                    // makes GetString throw; the catch below ends the loop, and
                                    // the rows read so far are returned.
                                    if (!reader.IsDBNull(reader.GetOrdinal("action_filename")))
                                    {
                                        ft.Action_filename = reader.GetString(reader.GetOrdinal("action_filename"));
                                    }

                                    if (ft.Type.IsHeaderType)
                                    {
                                        ft.FileExistsAction = "overwrite";
                                    }
                                    actionTypes.Add(ft);
                                }
                            }
                        }
                        comm.Dispose();
                    }
                }
                catch (Exception er)
                {
                    // Any failure ends here, including one in Open. The method still returns the
                    // list built so far, possibly empty.
                    Console.WriteLine(er.Message);
                }
                finally
                {
                    conn.Close();
                }
                conn.Dispose();
            }
            return actionTypes;
        }

        /// <summary>
        /// Saves one action inside a transaction and returns the same object. Id -1 inserts a row.
        /// Any other Id updates the row with that id and leaves its stored rule_id unchanged.
        /// </summary>
        public static ActionType AddUpdate(ActionType actionType)
        {
            SQLiteTransaction sqlite_transaction = null;
            using (SQLiteConnection conn = DbManager.GetConnection(DbManager.GetDefaultPassword()))
            {
                try
                {
                    conn.Open();
                    sqlite_transaction = conn.BeginTransaction();

                    if (actionType.Id == -1)
                    {
                        using (SQLiteCommand comm = new SQLiteCommand())
                        {
                            comm.Transaction = sqlite_transaction;
                            comm.CommandText = "INSERT INTO actionTypes ( rule_id, moveTypeID, fileExistsAction, folder, action_filename ) values ( @rule_id, @moveTypeID, @fileExistsAction, @folder, @action_filename )";
                            comm.Parameters.Add(new SQLiteParameter("@rule_id", actionType.Rule_id));
                            comm.Parameters.Add(new SQLiteParameter("@moveTypeID", actionType.Type.Id));
                            comm.Parameters.Add(new SQLiteParameter("@fileExistsAction", actionType.FileExistsAction));
                            comm.Parameters.Add(new SQLiteParameter("@folder", actionType.Folder));
                            comm.Parameters.Add(new SQLiteParameter("@action_filename", actionType.Action_filename));
                            comm.ExecuteNonQuery();
                            comm.Dispose();
                        }

                        // last_insert_rowid() is per connection, so running it on the same conn
                        // before the commit yields the id of the row just inserted. A value above
                        // int.MaxValue makes Convert.ToInt32 throw, which the catch reports.
                        using (SQLiteCommand comm = new SQLiteCommand("select last_insert_rowid()", conn))
                        {
                            actionType.Id = Convert.ToInt32((Int64)comm.ExecuteScalar());
                            comm.Dispose();
                        }
                    }
                    else
                    {
                        using (SQLiteCommand comm = new SQLiteCommand())
                        {
                            comm.Transaction = sqlite_transaction;
                            comm.CommandText = "UPDATE actionTypes SET moveTypeID = @moveTypeID, fileExistsAction = @fileExistsAction, folder = @folder, action_filename = @action_filename WHERE id = @id";
                            comm.Parameters.Add(new SQLiteParameter("@moveTypeID", actionType.Type.Id));
                            comm.Parameters.Add(new SQLiteParameter("@fileExistsAction", actionType.FileExistsAction));
                            comm.Parameters.Add(new SQLiteParameter("@folder", actionType.Folder));
                            comm.Parameters.Add(new SQLiteParameter("@action_filename", actionType.Action_filename));
                            comm.Parameters.Add(new SQLiteParameter("@id", actionType.Id));
                            comm.ExecuteNonQuery();
                            comm.Dispose();
                        }
                    }

                    // The commit is reached only when every step succeeded. On an exception the
                    // transaction is disposed without a commit, so the change is rolled back, and
                    // an inserted action keeps Id -1.
                    sqlite_transaction.Commit();
                    sqlite_transaction.Dispose();
                }
                catch (Exception er)
                {
                    Console.WriteLine(er.Message);
                }
                finally
                {
                    // Covers the failure path, where the commit above was skipped. The null check
                    // covers a failure before BeginTransaction returned.
                    if (sqlite_transaction != null)
                    {
                        sqlite_transaction.Dispose();
                    }
                    conn.Close();
                    conn.Dispose();
                }
            }
            return actionType;
        }
        /// <summary>
        /// Removes the single action with the given id. The return is true on every path, so it
        /// does not tell whether a row was deleted or whether the statement failed; errors only
        /// reach the console.
        /// </summary>
        public static bool Delete(int id)
        {
            using (SQLiteConnection conn = DbManager.GetConnection(DbManager.GetDefaultPassword()))
            {
                try
                {
                    conn.Open();

                    using (SQLiteCommand comm = new SQLiteCommand())
                    {
                        comm.Connection = conn;
                        comm.CommandText = "DELETE FROM actionTypes WHERE id = @id";
                        comm.Parameters.Add(new SQLiteParameter("@id", id));
                        var res = comm.ExecuteReader();
                        comm.Dispose();
                    }
                }
                catch (Exception er)
                {
                    Console.WriteLine(er.Message);
                }
                finally
                {
                    conn.Close();
                }
                conn.Dispose();
            }
            return true;
        }
        /// <summary>
        /// Removes every action whose rule_id matches. Like Delete, it returns true whether or not
        /// anything was removed.
        /// </summary>
        public static bool DeleteByRuleID(int rule_id)
        {
            using (SQLiteConnection conn = DbManager.GetConnection(DbManager.GetDefaultPassword()))
            {
                try
                {
                    conn.Open();

                    using (SQLiteCommand comm = new SQLiteCommand())
                    {
                        comm.Connection = conn;
                        comm.CommandText = "DELETE FROM actionTypes WHERE rule_id = @id";
                        comm.Parameters.Add(new SQLiteParameter("@id", rule_id));
                        var res = comm.ExecuteReader();
                        comm.Dispose();
                    }
                }
                catch (Exception er)
                {
                    Console.WriteLine(er.Message);
                }
                finally
                {
                    conn.Close();
                }
                conn.Dispose();
            }
            return true;
        }

    }
}
