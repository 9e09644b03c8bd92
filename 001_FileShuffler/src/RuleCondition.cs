/*
 * Loads and saves the conditions attached to a rule in the ruleConditions table. Each condition
 * pairs a rule type, a condition kind and optional search text with a date type, a date value and
 * an older-than flag stored as the integer 1 or 0. An Id of -1 marks a condition not yet saved:
 * AddUpdate inserts it and copies back the new row id, while any other Id updates that row in
 * place. Every method opens its own connection from DbManager and prints errors raised inside its
 * try block to the console rather than throwing them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;

namespace FileShuffler
{
    /// <summary>
    /// In-memory form of one ruleConditions row; Rule_id ties it to its rule.
    /// </summary>
    public class RuleCondition
    {
        /// <summary>
        /// Starts unsaved (Id -1), with empty text and date value, OlderThan false and fresh
        /// RuleType, Condition and DateType objects, so the reader below can set their Id
        /// properties without null checks.
        /// </summary>
        public RuleCondition( int rule_id )
        {
            Id = -1;
            Rule_id = rule_id;

            Type = new RuleType(true);
            ConditionType = new Condition(true);
            Text = "";
            OlderThan = false;
            DateValue = "";
            DateType = new DateType(true);
        }

        public int Id { get; set; }
        public int Rule_id { get; set; }

        public RuleType Type { get; set; }
        public Condition ConditionType { get; set; }
        /// <summary>
        /// Stored as the integer 1 when true and 0 when false.
        /// </summary>
        public bool OlderThan { get; set; }

        /// <summary>
        /// Kept as text exactly as read or entered; this class does no parsing of it.
        /// </summary>
        public String DateValue { get; set; }

        public DateType DateType { get; set; }
        public String Text { get; set; }
        
        /// <summary>
        /// Returns the rule's conditions sorted by ruleTypeID. On an error it returns the ones read
        /// so far, or an empty list if nothing was read. Each new RuleCondition gets the requested
        /// rule_id, which equals the column value because of the WHERE clause.
        /// </summary>
        public static List<RuleCondition> GetByRuleID(int rule_id)
        {
            List<RuleCondition> conditions = new List<RuleCondition>();

            ////
            // Get the connection!
            using (SQLiteConnection conn = DbManager.GetConnection(DbManager.GetDefaultPassword()))
            {
                try
                {
                    conn.Open();

                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        cmd.Connection = conn;
                        // SELECT * is read by column name, so the column order in the table does
                        // not matter.
                        cmd.CommandText = "SELECT * FROM ruleConditions WHERE rule_id = @rule_id order by ruleTypeID";
                        cmd.Parameters.Add(new SQLiteParameter("@rule_id", rule_id));

                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                RuleCondition rc = new RuleCondition(rule_id);
                                // Rows with a null id are skipped entirely. A null dateTypeID
                                // throws, and the catch then returns only the rows read before it.
                                if ( !reader.IsDBNull(reader.GetOrdinal("id")) )
                                {
                                    rc.Id = reader.GetInt32(reader.GetOrdinal("id"));
                                    // Null type, condition, text and date value columns leave the
                                    // constructor defaults in place.
                                    if ( !reader.IsDBNull(reader.GetOrdinal("ruleTypeID")) )
                                    { 
                                        rc.Type.Id = reader.GetInt32(reader.GetOrdinal("ruleTypeID"));
                                    }

                                    if ( !reader.IsDBNull(reader.GetOrdinal("ConditionID")) )
                                    {
                                        rc.ConditionType.Id = reader.GetInt32(reader.GetOrdinal("ConditionID"));
                                    }

                                    if ( !reader.IsDBNull(reader.GetOrdinal("searchString")) )
                                    {
                                        rc.Text = reader.GetString(reader.GetOrdinal("searchString"));
                                    }
                                    rc.DateType.Id = reader.GetInt32(reader.GetOrdinal("dateTypeID"));
                                    if ( !reader.IsDBNull(reader.GetOrdinal("dateValue")) )
                                    {
                                        rc.DateValue= reader.GetString(reader.GetOrdinal("dateValue"));
                                    }

                                    // Only the value 1 sets OlderThan; 0 or any other number
                                    // leaves it false.
                                    if (!reader.IsDBNull(reader.GetOrdinal("olderThan")))
                                    {
                                        if ( reader.GetInt32(reader.GetOrdinal("OlderThan")) == 1)
                                        {
                                            rc.OlderThan = true;
                                        }
                                    }

                                    // Added only after all columns were read, so a row that throws
                                    // partway is never in the list.
                                    conditions.Add(rc);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex  )
                {
                    Console.WriteLine(ex.Message);
                }
                finally
                {
                    conn.Close();
                }
            }

            return conditions;
        }

        /// <summary>
        /// Adds or updates a RuleCondition
        /// </summary>
        /// <param name="ruleCondition">RuleCondition object to add or update</param>
        public static RuleCondition AddUpdate(RuleCondition ruleCondition)
        {
            ////
            // Get the connection!
            SQLiteTransaction trans = null;
            // Holds the Id from before the call, so a failed save can restore it after an insert
            // has already filled in a new id.
            int originalId = ruleCondition.Id;
            using (SQLiteConnection conn = DbManager.GetConnection(DbManager.GetDefaultPassword()))
            {
                try
                {
                    conn.Open();

                    trans = conn.BeginTransaction();

                    // -1 leads to an INSERT. Any other value, including an id whose row no longer
                    // exists, leads to an UPDATE by id, which then changes no row.
                    if ( ruleCondition.Id == -1)
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand())
                        {
                            cmd.Transaction = trans;
                            cmd.CommandText = "INSERT INTO ruleConditions ( rule_id, ruleTypeID, conditionID, searchString, dateTypeID, dateValue, OlderThan ) " +
                                                    " values ( @rule_id, @ruleTypeID, @conditionID, @searchString, @dateTypeID, @dateValue, @olderThan ) ";
                            cmd.Parameters.Add(new SQLiteParameter("@rule_id", ruleCondition.Rule_id));
                            cmd.Parameters.Add(new SQLiteParameter("@ruleTypeID", ruleCondition.Type.Id));
                            cmd.Parameters.Add(new SQLiteParameter("@conditionID", ruleCondition.ConditionType.Id));                            
                            cmd.Parameters.Add(new SQLiteParameter("@searchString", ruleCondition.Text));
                            cmd.Parameters.Add(new SQLiteParameter("@dateTypeID", ruleCondition.DateType.Id));
                            cmd.Parameters.Add(new SQLiteParameter("@dateValue", ruleCondition.DateValue));

                            if ( ruleCondition.OlderThan )
                            {
                                cmd.Parameters.Add(new SQLiteParameter("@olderThan", 1));
                            }
                            else
                            {
                                cmd.Parameters.Add(new SQLiteParameter("@olderThan", Convert.ToInt32(0)));
                            }
                            cmd.ExecuteNonQuery();
                        }

                        // last_insert_rowid is tracked per connection, so it must run on this same
                        // connection before it closes; SQLite returns it as a long, narrowed to
                        // int here.
                        using (SQLiteCommand cmd = new SQLiteCommand("select last_insert_rowid()", conn))
                        {
                            ruleCondition.Id = Convert.ToInt32((long)cmd.ExecuteScalar());
                        }
                    }
                    else
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand())
                        {
                            cmd.Transaction = trans;
                            // rule_id is not in the SET list, so an update never moves a condition
                            // to another rule.
                            cmd.CommandText = "UPDATE ruleConditions SET ruleTypeID = @ruleTypeID, conditionID = @conditionID, searchString = @searchString, " +
                                                    "dateTypeID = @dateTypeID, dateValue = @dateValue, olderThan = @olderThan " +
                                                    " WHERE id = @id ";
                            cmd.Parameters.Add(new SQLiteParameter("@ruleTypeID", ruleCondition.Type.Id));
                            cmd.Parameters.Add(new SQLiteParameter("@conditionID", ruleCondition.ConditionType.Id));
                            cmd.Parameters.Add(new SQLiteParameter("@searchString", ruleCondition.Text));
                            cmd.Parameters.Add(new SQLiteParameter("@dateTypeID", ruleCondition.DateType.Id));
                            cmd.Parameters.Add(new SQLiteParameter("@dateValue", ruleCondition.DateValue));

                            if (ruleCondition.OlderThan)
                            {
                                cmd.Parameters.Add(new SQLiteParameter("@olderThan", 1));
                            }
                            else
                            {
                                cmd.Parameters.Add(new SQLiteParameter("@olderThan", Convert.ToInt32(0)));
                            }

                            cmd.Parameters.Add(new SQLiteParameter("@id", ruleCondition.Id));
                            
                            cmd.ExecuteNonQuery();
                        }
                    }

                    trans.Commit();
                }
                catch (Exception ex)
                {
                    // A failed Open leaves the connection closed, so that failure is not printed,
                    // though the Id is still restored below.
                    if (conn.State == ConnectionState.Open)
                    {
                        Console.WriteLine(ex.Message);
                    }

                    // A rolled-back insert leaves no row, so the next save inserts again.
                    ruleCondition.Id = originalId;
                }
                finally
                {
                    if (trans != null)
                    {
                        trans.Dispose();
                    }

                    conn.Close();

                    conn.Dispose();
                }
            }

            return ruleCondition;
        }

        /// <summary>
        /// Runs the DELETE through ExecuteReader with an empty reader block, outside any
        /// transaction. It returns true even when the delete threw inside the try, so the result
        /// does not tell whether a row was removed; an unknown id simply deletes nothing.
        /// </summary>
        public static bool Delete(int id)
        {
            ////
            // Get the connection!
            using (SQLiteConnection conn = DbManager.GetConnection(DbManager.GetDefaultPassword()))
            {
                try
                {
                    conn.Open();

                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        cmd.Connection = conn;
                        cmd.CommandText = "DELETE FROM ruleConditions WHERE id = @id";
                        cmd.Parameters.Add(new SQLiteParameter("@id", id));
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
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

            return true;
        }

        /// <summary>
        /// Removes every condition of one rule in a single statement. As with Delete, errors are
        /// printed and true is returned anyway.
        /// </summary>
        public static bool DeleteByRuleID(int rule_id)
        {
            ////
            // Get the connection!
            using (SQLiteConnection conn = DbManager.GetConnection(DbManager.GetDefaultPassword()))
            {
                try
                {
                    conn.Open();

                    using (SQLiteCommand cmd = new SQLiteCommand())
                    {
                        cmd.Connection = conn;
                        cmd.CommandText = "DELETE FROM ruleConditions WHERE rule_id = @id";
                        cmd.Parameters.Add(new SQLiteParameter("@id", rule_id));
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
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

            return true;
        }
    }
}
