/*
 * Loads, saves, copies, deactivates and deletes file-processing rules kept in an SQLite database.
 * Each call opens its own connection through DbManager with the default password. A row in rules
 * owns child rows in hotFolders, ruleConditions and actionTypes, all keyed by rule_id.
 * GetAllForProcessing builds a rule together with those children, while GetAll reads only the rule
 * rows. Copy runs GetAllForProcessing in "copy" mode, then AddUpdate for the rule, then the
 * children's own AddUpdate calls, so the new rule id must exist before any child is saved. Most
 * methods catch exceptions, write the message to the console and return a default or partial
 * result instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml.XPath;



using System.Data.SQLite;
using System.Threading;
using System.Security.Cryptography.X509Certificates;
using System.Security;
using System.Globalization;

namespace FileShuffler {
    /// <summary>
    /// In-memory form of one rules row plus its folders, conditions and actions. Id -1 marks a rule
    /// not yet inserted, and AddUpdate uses it to choose INSERT over UPDATE.
    /// </summary>
    public class Rule {

        /// <summary>
        /// Unnamed mutex, local to this process, that serializes Deactivate and Processed across
        /// threads. Each method takes it before opening its connection and releases it on the same
        /// thread after the connection block ends.
        /// </summary>
        private static Mutex mutexProcess = new Mutex();

        /// <summary>
        /// The defaults describe an unsaved, inactive rule with empty child lists, so the readers
        /// below can Add to Folders, Conditions and Actions and set Type.Id without null checks.
        /// </summary>
        public Rule() {
            Id = -1;
            IsActive = false;
            Folders = new List<Folder>();
            Type = new ConditionType(true);
            Conditions = new List<RuleCondition>();
            Actions = new List<ActionType>();
            // "automated" is the counterpart of "manual", the value GetAllForProcessing filters on
            // when rule_id is 0.
            ProcessType = "automated";
            IsPDFSplitter = false;
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }
        public bool IsPDFSplitter { get; set; }
        public string ProcessType { get; set; }
        public List<Folder> Folders { get; set; }
        public ConditionType Type { get; set; }
        public List<RuleCondition> Conditions { get; set; }
        public List<ActionType> Actions { get; set; }
        /// <summary>
        /// Filled by parsing the pattern yyyy-MM-dd HH:mm:ss, which is the text form SQLite's
        /// CURRENT_TIMESTAMP writes in AddUpdate and Processed.
        /// </summary>
        public DateTime LastProcessedDate { get; set; }

        /// <summary>
        /// Returns every rule row sorted by name, with only the rule columns filled in; Folders,
        /// Conditions and Actions stay empty. Rows with a null id are skipped. On any exception,
        /// such as a last_processed_date in another format, it prints the message and returns the
        /// rules read so far. A caller therefore cannot tell a short list from a complete one.
        /// </summary>
        public static List<Rule> GetAll() {

            List<Rule> rules = new List<Rule>();
            string password = DbManager.GetDefaultPassword();
            using (SQLiteConnection connect = DbManager.GetConnection(password)) {
                try {
                    connect.Open();
                    using (SQLiteCommand cmd = new SQLiteCommand()) {
                        cmd.Connection = connect;
                        cmd.CommandText = "SELECT * FROM rules order by name";
                        using (SQLiteDataReader r = cmd.ExecuteReader()) {
                            while (r.Read()) {
                                Rule rule = new Rule();
                                if (!r.IsDBNull(r.GetOrdinal("id"))) {
                                    // if a record was found with the id
                                    rule.Id = r.GetInt32(r.GetOrdinal("id"));
                                    // name and processType are read with GetString without a null
                                    // check, so both columns must hold text for the row to load.
                                    rule.Name = r.GetString(r.GetOrdinal("name"));
                                    rule.ProcessType = r.GetString(r.GetOrdinal("processType"));
                                    // Only the integer 1 means active; 0 or any other value reads
                                    // as inactive.
                                    if (r.GetInt32(r.GetOrdinal("isActive")) == 1) {
                                        rule.IsActive = true;
                                    }
                                    else {
                                        rule.IsActive = false;
                                    }
                                    // conditionTypeID fills Type.Id, the value isValid compares
                                    // against 1.
                                    rule.Type.Id = r.GetInt32(r.GetOrdinal("conditionTypeID"));
                                    // InvariantCulture keeps parsing independent of the machine's
                                    // locale. A value with a T separator or fractional seconds
                                    // throws, which ends the whole read in the catch below.
                                    rule.LastProcessedDate = DateTime.ParseExact(r.GetString(r.GetOrdinal("last_processed_date")), "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                                    rules.Add(rule);
                                }
                            }
                        }
                        cmd.Dispose();
                    }
                }
                catch (Exception e) {
                    System.Console.WriteLine(e.Message);
                    return rules;
                }
                finally {
                    // Runs on both the normal path and the catch path; the using block then
                    // disposes the connection.
                    connect.Close();
                }
            }
            return rules;
        }

        /// <summary>
        /// type selects the query: "copy" loads one rule by id whether active or not and keeps
        /// blank folders and conditions; any other type with a nonzero rule_id loads that rule only
        /// if active; rule_id 0 loads every active rule with processType 'manual'. Exceptions are
        /// swallowed, so a failure yields an empty or partial list, without the rule being read
        /// unless type is "copy".
        /// </summary>
        public static List<Rule> GetAllForProcessing(string type, int rule_id) {
            List<Rule> rules = new List<Rule>();
            // Declared outside the try so every child query and the final commit share one
            // transaction.
            SQLiteTransaction transaction = null;
            // error and errorNote record a page-split validation failure. They do not stop the
            // read and are acted on only after the connection is closed.
            bool error = false;
            string errorNote = "";
            // Starts as a placeholder that is not in the list. Each row replaces it, and the catch
            // block removes whichever rule was current when an exception struck.
            Rule rule = new Rule();
            string password = DbManager.GetDefaultPassword();
            using (SQLiteConnection connect = DbManager.GetConnection(password)) {
                try {
                    connect.Open();
                    transaction = connect.BeginTransaction();
                    using (SQLiteCommand cmd = new SQLiteCommand()) {
                        cmd.Transaction = transaction;
                        // only a copy to be performed
                        if (type == "copy") {
                            // Copy mode ignores isActive, so an inactive rule can still be
                            // duplicated by Copy or checked by isValid.
                            cmd.CommandText = "SELECT * FROM rules WHERE id = @rule_id";
                            cmd.Parameters.Add(new SQLiteParameter("@rule_id", rule_id));
                        }
                        // single
                        else if (rule_id != 0) {
                            // A nonzero rule_id outside copy mode returns at most that rule, and
                            // nothing when it is inactive. The type string still matters later,
                            // since only "single" and "manual" trigger the page-split check.
                            cmd.CommandText = "SELECT * FROM rules WHERE isActive = 1 AND id = @rule_id";
                            cmd.Parameters.Add(new SQLiteParameter("@rule_id", rule_id));
                        }
                        // manual
                        else {
                            // rule_id 0 is the batch case: all active manual rules, with no
                            // parameter bound.
                            cmd.CommandText = "SELECT * FROM rules WHERE isActive = 1 AND processType = 'manual'";
                        }
                        using (SQLiteDataReader r = cmd.ExecuteReader()) {
                            while (r.Read()) {
                                rule = new Rule();

                                if (!r.IsDBNull(r.GetOrdinal("id"))) {
                                    rule.Id = r.GetInt32(r.GetOrdinal("id"));
                                    rule.Name = r.GetString(r.GetOrdinal("name"));
                                    rule.ProcessType = r.GetString(r.GetOrdinal("processType"));
                                    if (r.GetInt32(r.GetOrdinal("isActive")) == 1) {
                                        rule.IsActive = true;
                                    }
                                    else {
                                        rule.IsActive = false;
                                    }
                                    rule.Type.Id = r.GetInt32(r.GetOrdinal("conditionTypeID"));
                                    rule.LastProcessedDate = DateTime.ParseExact(r.GetString(r.GetOrdinal("last_processed_date")), "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                                    rules.Add(rule);
                                }                           

                                // The child queries run while the outer reader is still open, one
                                // set per rule. A list of n rules costs 1 + 4n queries, or 1 + 5n
                                // in manual and copy mode, which add the ruleTypeID 5 query.
                                using (SQLiteCommand command_hots = new SQLiteCommand()) {
                                    command_hots.Transaction = transaction;
                                    command_hots.CommandText = "SELECT * FROM hotFolders WHERE rule_id = @rule_id order by folder";
                                    command_hots.Parameters.Add(new SQLiteParameter("@rule_id", rule.Id));
                                    using (SQLiteDataReader r2 = command_hots.ExecuteReader()) {
                                        while (r2.Read()) {
                                            // A folder needs an id and a non-null path. An empty
                                            // path is dropped except in copy mode, where blank
                                            // rows are kept so the duplicate gets them too.
                                            if (!r2.IsDBNull(r2.GetOrdinal("id")) &&
                                                !r2.IsDBNull(r2.GetOrdinal("folder")) &&
                                                (
                                                  (r2.GetString(r2.GetOrdinal("folder")) != "") ||
                                                  (type == "copy")
                                                )
                                            ) {

                                                Folder foldr = new Folder(rule.Id);
                                                foldr.Id = r2.GetInt32(r2.GetOrdinal("id"));
                                                // Trim comes after the emptiness check, so a path of
                                                // only spaces passes the check above yet is stored
                                                // as an empty string.
                                                foldr.Path = r2.GetString(r2.GetOrdinal("folder")).Trim();
                                                if (r2.GetInt32(r2.GetOrdinal("include_subfolders")) == 1) {
                                                    foldr.IncudeSubFolders = true;
                                                }
                                                else {
                                                    foldr.IncudeSubFolders = false;
                                                }
                                                // The credential and key columns are optional; when
                                                // one is null, the Folder keeps its default value
                                                // for that field.
                                                if (!r2.IsDBNull(r2.GetOrdinal("username"))) {
                                                    foldr.Username = r2.GetString(r2.GetOrdinal("username"));
                                                }
                                                if (!r2.IsDBNull(r2.GetOrdinal("passwd"))) {
                                                    foldr.Password = r2.GetString(r2.GetOrdinal("passwd"));
                                                }
                                                if (!r2.IsDBNull(r2.GetOrdinal("ftp_fingerprint"))) {
                                                    foldr.SshHostKeyFingerprint = r2.GetString(r2.GetOrdinal("ftp_fingerprint"));
                                                }
                                                if (!r2.IsDBNull(r2.GetOrdinal("private_key_file"))) {
                                                    foldr.PrivateKeyFile = r2.GetString(r2.GetOrdinal("private_key_file"));
                                                }
                                                rule.Folders.Add(foldr);
                                            }
                                        }
                                    }
                                    command_hots.Dispose();
                                }

                                // rule conditions
                                using (SQLiteCommand command_ruleconds = new SQLiteCommand()) {
                                    command_ruleconds.Transaction = transaction;
                                    // ruleTypeID 5 rows are excluded here and read by the separate
                                    // query below. The rest come from highest to lowest
                                    // ruleTypeID, so a type 6 row lands in Conditions before a
                                    // type 2 row.
                                    command_ruleconds.CommandText = "SELECT * FROM ruleConditions WHERE rule_id = @rule_id AND ruleTypeID != 5 order by ruleTypeID desc";
                                    command_ruleconds.Parameters.Add(new SQLiteParameter("@rule_id", rule.Id));
                                    using (SQLiteDataReader r2 = command_ruleconds.ExecuteReader()) {
                                        while (r2.Read()) {
                                            // Outside copy mode, a row needs an id and a non-null
                                            // searchString or dateValue. Copy mode accepts every
                                            // row.
                                            if (
                                                (
                                                    !r2.IsDBNull(r2.GetOrdinal("id")) 
                                                    && 
                                                    (
                                                        !r2.IsDBNull(r2.GetOrdinal("searchString")) ||
                                                        !r2.IsDBNull(r2.GetOrdinal("dateValue"))
                                                    ) 
                                                )
                                                ||
                                                type == "copy"                                                    
                                            ) {
                                                // A null searchString or dateValue counts as empty
                                                // here, so a row passes this check when either
                                                // column holds text.
                                                if (
                                                    (!r2.IsDBNull(r2.GetOrdinal("searchString")) && r2.GetString(r2.GetOrdinal("searchString")) != "") ||
                                                    (!r2.IsDBNull(r2.GetOrdinal("dateValue")) && r2.GetString(r2.GetOrdinal("dateValue")) != "") ||
                                                    (type == "copy")
                                                ) {

                                                    RuleCondition ruleCondition = new RuleCondition(rule.Id);

                                                    // The page-count check runs only when the caller
                                                    // passed exactly "single" or "manual"; other
                                                    // non-copy strings load the row without it.
                                                    if (type == "single" || type =="manual") {
                                                        if (r2.GetInt32(r2.GetOrdinal("ruleTypeID")) == 6) { // page number equals singly or manual page split ( so that error message will be shown)
                                                            try {
                                                                if (!r2.IsDBNull(r2.GetOrdinal("searchString"))) {
                                                                    // The parsed value is discarded, because the
                                                                    // conversion only proves that searchString is an
                                                                    // integer. "12" passes, while "12a" or "" throws and
                                                                    // is caught below.
                                                                    int pageCount = Convert.ToInt32(r2.GetString(r2.GetOrdinal("searchString")));
                                                                }
                                                                else {
                                                                    // A null page count sets the error without throwing.
                                                                    // The row is still added, but the whole result is
                                                                    // replaced by an empty list at the end.
                                                                    errorNote = "ERROR in PDF file split data. Split page count not provived.";
                                                                    error = true;
                                                                }
                                                            }
                                                            catch (Exception e) {
                                                                // Both non-numeric text and a number outside the
                                                                // Int32 range land here. searchString cannot be null
                                                                // at this point, because a null took the else branch
                                                                // above.
                                                                errorNote = "ERROR in PDF file split data. Likely invalid number: " + r2.GetString(r2.GetOrdinal("searchString")) + ". Error: " + e.Message;
                                                                error = true;
                                                            }
                                                        }
                                                    }
                                                    // The fields below fill the condition; Type.Id,
                                                    // ConditionType.Id and Text keep their defaults when
                                                    // their columns are null.
                                                    ruleCondition.Id = r2.GetInt32(r2.GetOrdinal("id"));
                                                    if (!r2.IsDBNull(r2.GetOrdinal("ruleTypeID"))) {
                                                        ruleCondition.Type.Id = r2.GetInt32(r2.GetOrdinal("ruleTypeID"));
                                                    }

                                                    if (!r2.IsDBNull(r2.GetOrdinal("ConditionID"))) {
                                                        ruleCondition.ConditionType.Id = r2.GetInt32(r2.GetOrdinal("ConditionID"));
                                                    }

                                                    if (!r2.IsDBNull(r2.GetOrdinal("searchString"))) {
                                                        ruleCondition.Text = r2.GetString(r2.GetOrdinal("searchString"));
                                                    }

                                                    // dateTypeID has no null check, so the row loads
                                                    // only when this column holds an integer. A null
                                                    // makes GetInt32 throw and sends control to the
                                                    // outer catch.
                                                    ruleCondition.DateType.Id = r2.GetInt32(r2.GetOrdinal("dateTypeID"));

                                                    if (!r2.IsDBNull(r2.GetOrdinal("dateValue"))) {
                                                        ruleCondition.DateValue = r2.GetString(r2.GetOrdinal("dateValue"));
                                                    }
                                                    // OlderThan becomes true only for the integer 1;
                                                    // otherwise the RuleCondition default stays.
                                                    if (
                                                        !r2.IsDBNull(r2.GetOrdinal("olderThan")) && 
                                                        r2.GetInt32(r2.GetOrdinal("OlderThan")) == 1
                                                        ) {
                                                        ruleCondition.OlderThan = true;
                                                    }
                                                    rule.Conditions.Add(ruleCondition);
                                                }
                                            }
                                        }
                                    }
                                    command_ruleconds.Dispose();
                                }
                                // manual & copy (delete condition not considered)
                                if (type == "manual" || type == "copy") {
                                    // ruleTypeID 5 rows are appended after all other conditions
                                    // and skip the text and date filters, so every such row with
                                    // an id is loaded. Their searchString and dateValue are not
                                    // read. In any mode other than manual and copy, these rows
                                    // never appear in Conditions.
                                    using (SQLiteCommand command_ruleconds = new SQLiteCommand()) {
                                        command_ruleconds.Transaction = transaction;
                                        command_ruleconds.CommandText = "SELECT * FROM ruleConditions WHERE rule_id = @rule_id and ruleTypeID = 5";
                                        command_ruleconds.Parameters.Add(new SQLiteParameter("@rule_id", rule.Id));
                                        using (SQLiteDataReader r2 = command_ruleconds.ExecuteReader()) {
                                            while (r2.Read()) {
                                                if (!r2.IsDBNull(r2.GetOrdinal("id"))) {
                                                    
                                                    RuleCondition ruleCondition = new RuleCondition(rule.Id);

                                                    ruleCondition.Id = r2.GetInt32(r2.GetOrdinal("id"));
                                                    if (!r2.IsDBNull(r2.GetOrdinal("ruleTypeID"))) {
                                                        ruleCondition.Type.Id = r2.GetInt32(r2.GetOrdinal("ruleTypeID"));
                                                    }

                                                    if (!r2.IsDBNull(r2.GetOrdinal("ConditionID"))) {
                                                        ruleCondition.ConditionType.Id = r2.GetInt32(r2.GetOrdinal("ConditionID"));
                                                    }

                                                    if (!r2.IsDBNull(r2.GetOrdinal("dateTypeID"))) {
                                                        ruleCondition.DateType.Id = r2.GetInt32(r2.GetOrdinal("dateTypeID"));
                                                    }
                                                    if (
                                                        !r2.IsDBNull(r2.GetOrdinal("olderThan")) && 
                                                        r2.GetInt32(r2.GetOrdinal("OlderThan")) == 1
                                                       ) {
                                                        ruleCondition.OlderThan = true;
                                                    }
                                                    rule.Conditions.Add(ruleCondition);
                                                }
                                            }
                                        }
                                        command_ruleconds.Dispose();
                                    }
                                }

                                // actions
                                List<string> actionQueries = new List<string>();
                                // grab Move 'To Folder' first (first ActionType in rule.Actions list)
                                actionQueries.Add("SELECT * FROM actionTypes WHERE rule_id = @rule_id and moveTypeID = 0 order by folder");
                                // then all else
                                actionQueries.Add("SELECT * FROM actionTypes WHERE rule_id = @rule_id and moveTypeID != 0 order by moveTypeID desc, folder");
                                // The first query yields moveTypeID 0 actions sorted by folder;
                                // the second yields every other type, sorted by moveTypeID
                                // descending and then by folder. Running them in this order puts
                                // any moveTypeID 0 action at Actions[0]. For example, rows with
                                // types 1, 0 and 3 load as 0, 3, 1.
                                foreach (string query in actionQueries) {
                                    using (SQLiteCommand command_actiontypes = new SQLiteCommand()) {
                                        command_actiontypes.Transaction = transaction;
                                        command_actiontypes.CommandText = query;
                                        command_actiontypes.Parameters.Add(new SQLiteParameter("@rule_id", rule.Id));
                                        using (SQLiteDataReader r2 = command_actiontypes.ExecuteReader()) {
                                            while (r2.Read()) {
                                                // As with folders, a null folder always drops the
                                                // action, and an empty one drops it outside copy
                                                // mode.
                                                if (
                                                    !r2.IsDBNull(r2.GetOrdinal("id")) &&
                                                    !r2.IsDBNull(r2.GetOrdinal("folder"))
                                                    && ( (r2.GetString(r2.GetOrdinal("folder")) != "") || (type == "copy") )
                                                ) {
                                                    ActionType actionType = new ActionType(rule.Id);

                                                    actionType.Id = r2.GetInt32(r2.GetOrdinal("id"));

                                                    if (!r2.IsDBNull(r2.GetOrdinal("moveTypeID"))) {
                                                        actionType.Type.Id = r2.GetInt32(r2.GetOrdinal("moveTypeID"));
                                                    }

                                                    if (!r2.IsDBNull(r2.GetOrdinal("FileExistsAction"))) {
                                                        actionType.FileExistsAction = r2.GetString(r2.GetOrdinal("FileExistsAction"));
                                                    }

                                                    // As with folder paths, Trim is applied after the
                                                    // emptiness check.
                                                    actionType.Folder = r2.GetString(r2.GetOrdinal("folder")).Trim();

                                                    if (!r2.IsDBNull(r2.GetOrdinal("action_filename"))) {
                                                        actionType.Action_filename = r2.GetString(r2.GetOrdinal("action_filename"));
                                                    }

                                                    // Header-type actions always get "overwrite",
                                                    // replacing any stored FileExistsAction value.
                                                    if (actionType.Type.IsHeaderType) {
                                                        actionType.FileExistsAction = "overwrite";
                                                    }

                                                    rule.Actions.Add(actionType);
                                                }
                                            }
                                        }
                                        command_actiontypes.Dispose();
                                    }
                                }
                            }
                        }
                        cmd.Dispose();
                    }
                    // Reached only when every query succeeded; the catch path skips the commit.
                    transaction.Commit();
                    transaction.Dispose();
                }
                catch (Exception e) {
                    System.Console.WriteLine(e.Message);
                    // An incomplete rule is not processed; Copy indexes the result, so it keeps it.
                    if (type != "copy") {
                        // Remove drops the most recently read rule if it had been added. An
                        // exception before the first row leaves the placeholder, which is not in
                        // the list, so nothing is removed, and rules read fully before the failing
                        // one stay.
                        rules.Remove(rule);
                    }
                }
                finally {
                    connect.Close();
                }
            }
            // The page-split error outranks everything read. It is logged against the rule_id
            // argument, which is 0 in the batch case, and an empty list is returned even when
            // other rules loaded correctly.
            if (error) {
                Log.Add(new Log(rule_id) { Note = errorNote });
                rules = new List<Rule>();
            }
            return rules;
        }

        /// <summary>
        /// Inserts the rule when Id is -1 and otherwise updates the row with that Id, renaming the
        /// rule first so that no other row shares its name. It mutates and returns the same object,
        /// so the caller's reference sees the new Name and, after an insert, the new Id. Child
        /// folders, conditions and actions are not written here. On failure the rule is still
        /// returned, possibly still with Id -1.
        /// </summary>
        public static Rule AddUpdate(Rule rule) {
            SQLiteTransaction transaction = null;
            string password = DbManager.GetDefaultPassword();
            using (SQLiteConnection connect = DbManager.GetConnection(password)) {
                try {
                    connect.Open();
                    transaction = connect.BeginTransaction();

                    if (rule.Id == -1) {    // new record
                        string sql = "SELECT id FROM rules WHERE name = @name";
                        int i = 1;
                        // When Name is null or empty, the base name is the localized default from
                        // the localization manager.
                        string name = Brarenix.Localize.LocalizationManager.Localize("(*v*)Rule");
                        if (rule.Name != null && rule.Name != "") {
                            name = rule.Name;
                        }
                        string newName = name;
                        // Probes until a name is free. If "Invoices" and "Invoices Copy" both
                        // exist, the first pass finds "Invoices" and tries the localized Copy
                        // suffix. The second pass finds that name too and, with i now 2, tries
                        // "Invoices Copy2", which ends the loop.
                        while (true) {
                            using (SQLiteCommand cmd = new SQLiteCommand(sql, connect)) {
                                cmd.Parameters.Add(new SQLiteParameter("@name", newName));
                                using (SQLiteDataReader r = cmd.ExecuteReader()) {
                                    if (!r.HasRows) { // no record with same name
                                        break;
                                    }
                                    else {
                                        if (i == 1) {
                                            newName = name + " " + Brarenix.Localize.LocalizationManager.Localize("(*v*)Copy");
                                        }
                                        else {
                                            newName = name + " " + Brarenix.Localize.LocalizationManager.Localize("(*v*)Copy") + i;
                                        }
                                    }
                                    i++;
                                }
                                cmd.Dispose();
                            }
                        }
                        rule.Name = newName;
                        using (SQLiteCommand command_insertrule = new SQLiteCommand()) {
                            command_insertrule.Transaction = transaction;
                            // All three timestamps come from SQLite, so last_processed_date starts
                            // out in the text form the readers parse.
                            command_insertrule.CommandText = "INSERT INTO rules ( " +
                                "name, conditionTypeID, processType, isActive, created, modified, last_processed_date " +
                                ") " +
                                "values ( " +
                                "@name, @conditionTypeID, @processType, @is_active, CURRENT_TIMESTAMP, CURRENT_TIMESTAMP, CURRENT_TIMESTAMP " +
                                ") ";
                            command_insertrule.Parameters.Add(new SQLiteParameter("@name", rule.Name));
                            command_insertrule.Parameters.Add(new SQLiteParameter("@conditionTypeID", rule.Type.Id));
                            command_insertrule.Parameters.Add(new SQLiteParameter("@processType", rule.ProcessType));
                            if (rule.IsActive) {
                                command_insertrule.Parameters.Add(new SQLiteParameter("@is_active", 1));
                            }
                            else {
                                command_insertrule.Parameters.Add(new SQLiteParameter("@is_active", System.Convert.ToInt32(0)));
                            }
                            command_insertrule.ExecuteNonQuery();
                            command_insertrule.Dispose();
                        }
                        // The new id is found by reading the row back by its name, which the loop
                        // above made unique. If several rows matched, the id of the last row read
                        // would win.
                        using (SQLiteCommand com = new SQLiteCommand(sql, connect)) {
                            com.Parameters.Add(new SQLiteParameter("@name", rule.Name));

                            using (SQLiteDataReader r = com.ExecuteReader()) {
                                while (r.Read()) {
                                    if (!r.IsDBNull(r.GetOrdinal("id"))) { // get rule id of newily inserted rule
                                        rule.Id = r.GetInt32(r.GetOrdinal("id"));
                                    }
                                }
                            }
                            com.Dispose();
                        }
                    }
                    else {
                        // Excluding the rule's own id lets an update keep its current name. Only a
                        // clash with another rule triggers renaming, which appends " Copy" and a
                        // counter until no other rule has the name.
                        string sql = "SELECT id FROM rules WHERE name = @name and id != @id";
                        int i = 0; // strarting at 0 to see if copy already exists
                        string name = rule.Name;
                        string newName = name;
                        while (true) {
                            using (SQLiteCommand cmd = new SQLiteCommand(sql, connect)) {
                                cmd.Parameters.Add(new SQLiteParameter("@name", newName));
                                cmd.Parameters.Add(new SQLiteParameter("@id", rule.Id));
                                using (SQLiteDataReader r = cmd.ExecuteReader()) {
                                    if (!r.HasRows) { // no record with same name
                                        break;
                                    }
                                    else {
                                        if (i == 1) {
                                            newName = name + " Copy";
                                        }
                                        else {
                                            newName = name + " Copy" + i;
                                        }
                                    }
                                    i++;
                                }
                                cmd.Dispose();
                            }
                        }
                        rule.Name = newName;

                        using (SQLiteCommand command_updaterule = new SQLiteCommand()) {
                            command_updaterule.Transaction = transaction;
                            // created and last_processed_date are left unchanged; only the edited
                            // fields and modified are written.
                            command_updaterule.CommandText = "UPDATE rules SET name = @name, isActive = @is_active, conditionTypeID = @conditionTypeID, processType = @processType, modified = CURRENT_TIMESTAMP " +
                                " WHERE id = @id ";
                            command_updaterule.Parameters.Add(new SQLiteParameter("@name", rule.Name));
                            if (rule.IsActive) {
                                command_updaterule.Parameters.Add(new SQLiteParameter("@is_active", 1));
                            }
                            else {
                                command_updaterule.Parameters.Add(new SQLiteParameter("@is_active", System.Convert.ToInt32(0)));
                            }
                            command_updaterule.Parameters.Add(new SQLiteParameter("@conditionTypeID", rule.Type.Id));
                            command_updaterule.Parameters.Add(new SQLiteParameter("@processType", rule.ProcessType));
                            command_updaterule.Parameters.Add(new SQLiteParameter("@id", rule.Id));
                            command_updaterule.ExecuteNonQuery();
                            command_updaterule.Dispose();
                        }
                    }
                    // The insert or update becomes visible only here; a failure before this point
                    // leaves it uncommitted.
                    transaction.Commit();
                    transaction.Dispose();
                }
                catch (Exception e) {
                    // The message is printed only when the connection reached Open, so a failure
                    // to open produces no output.
                    if (connect.State == System.Data.ConnectionState.Open) {
                        System.Console.WriteLine(e.Message);
                    }
                }
                finally {
                    if (transaction != null) {
                        transaction.Dispose();
                    }
                    connect.Close();
                    connect.Dispose();
                }
            }
            return rule;
        }
        /// <summary>
        /// Duplicates a rule and its children as a new, inactive rule. Copy mode loads inactive
        /// rules and keeps blank folders, conditions and actions, so these blank entries are
        /// duplicated too. An unknown rule_id yields an empty list, and indexing [0] then throws
        /// ArgumentOutOfRangeException to the caller.
        /// </summary>
        public static Rule Copy(int rule_id) {

            // Retrieve rule
            Rule copyRule = Rule.GetAllForProcessing("copy", rule_id)[0];
            // Id -1 makes AddUpdate insert. Its rename loop finds the source still holding the
            // name, so the copy gets the localized Copy suffix.
            copyRule.Id = -1;
            copyRule.IsActive = false;
            // AddUpdate returns the object it was given, so newRule and copyRule are one instance,
            // and newRule.Id is the inserted id that the children below must point to.
            Rule newRule = Rule.AddUpdate(copyRule);

            // Add folders
            foreach(Folder folder in copyRule.Folders) {
                // Each child gets Id -1 and the new rule_id before its own AddUpdate call. The
                // host-key fingerprint is cleared rather than copied.
                folder.Id = -1;
                folder.Rule_id = newRule.Id;
                folder.SshHostKeyFingerprint = "";
                Folder.AddUpdate(folder, /* setFullControl*/ false);
            }

            // Add conditions
            foreach (RuleCondition ruleCondition in copyRule.Conditions) {
                ruleCondition.Id = -1;
                ruleCondition.Rule_id = newRule.Id;
                RuleCondition.AddUpdate(ruleCondition);
            }

            // Add action types
            foreach (ActionType actionType in copyRule.Actions) {
                actionType.Id = -1;
                actionType.Rule_id = newRule.Id;
                ActionType.AddUpdate(actionType);
            }
            
            return newRule;

        }
        /// <summary>
        /// Sets isActive to 0 for one rule while holding mutexProcess, so it cannot interleave with
        /// Processed inside this process. An unknown id updates no row and raises no error.
        /// Database errors are printed and swallowed.
        /// </summary>
        public static void Deactivate(int rule_id) {

            mutexProcess.WaitOne();

            SQLiteTransaction transaction = null;
            string password = DbManager.GetDefaultPassword();
            using (SQLiteConnection connect = DbManager.GetConnection(password)) {
                try {                   
                    connect.Open();
                    transaction = connect.BeginTransaction();
                    using (SQLiteCommand command_deactivate = new SQLiteCommand()) {
                        command_deactivate.Transaction = transaction;
                        command_deactivate.CommandText = "UPDATE rules SET isActive = @is_active WHERE id = @id " ;
                        command_deactivate.Parameters.Add(new SQLiteParameter("@is_active", System.Convert.ToInt32(0)));
                        command_deactivate.Parameters.Add(new SQLiteParameter("@id", rule_id));
                        command_deactivate.ExecuteNonQuery();
                        command_deactivate.Dispose();
                    }
                    transaction.Commit();
                    transaction.Dispose();
                }
                catch(Exception e) {
                    if (connect.State == System.Data.ConnectionState.Open) {
                        System.Console.WriteLine(e.Message);
                    }
                }
                finally {
                    if (transaction != null) {
                        transaction.Dispose();
                    }
                    connect.Close();
                    connect.Dispose();
                }
            }

            mutexProcess.ReleaseMutex();
        }
        /// <summary>
        /// Stamps last_processed_date with SQLite's CURRENT_TIMESTAMP, which is UTC, under the same
        /// mutex as Deactivate. GetAll and GetAllForProcessing read that text back with ParseExact.
        /// Errors are printed and swallowed, so the caller gets no signal when the stamp fails.
        /// </summary>
        public static void Processed(int rule_id) {
            mutexProcess.WaitOne();

            SQLiteTransaction transaction = null;
            string password = DbManager.GetDefaultPassword();
            using (SQLiteConnection connect = DbManager.GetConnection(password)) {
                try {
                    connect.Open();
                    transaction = connect.BeginTransaction();
                    using (SQLiteCommand command_update = new SQLiteCommand()) {
                        command_update.Transaction = transaction;
                        command_update.CommandText = "UPDATE rules SET last_processed_date = CURRENT_TIMESTAMP WHERE id = @id ";
                        command_update.Parameters.Add(new SQLiteParameter("@id", rule_id));
                        command_update.ExecuteNonQuery();
                        command_update.Dispose();
                    }
                    transaction.Commit();
                    transaction.Dispose();
                }
                catch (Exception e) {
                    if (connect.State == System.Data.ConnectionState.Open) {
                        System.Console.WriteLine(e.Message);
                    }
                }
                finally {
                    if (transaction != null) {
                        transaction.Dispose();
                    }
                    connect.Close();
                    connect.Dispose();
                }
            }

            mutexProcess.ReleaseMutex();
        }
        /// <summary>
        /// Deletes a rule's actions, conditions and hot folders, then the rule row, all in one
        /// transaction. On an exception the commit is never reached and false is returned. An id
        /// with no matching rows still returns true.
        /// </summary>
        public static bool Delete(int id) {
            List<Folder> folders = new List<Folder>();
            SQLiteTransaction transaction = null;
            string password = DbManager.GetDefaultPassword();
            using (SQLiteConnection connect = DbManager.GetConnection(password)) {
                try {
                    connect.Open();
                    transaction = connect.BeginTransaction();

                    // Child rows go before the rule row, so no child is left pointing at a deleted
                    // rule once the transaction commits.
                    using (SQLiteCommand command_actiontypes = new SQLiteCommand()) {
                        command_actiontypes.Transaction = transaction;
                        command_actiontypes.CommandText = "DELETE FROM actionTypes WHERE rule_id = @id";
                        command_actiontypes.Parameters.Add(new SQLiteParameter("@id", id));
                        command_actiontypes.ExecuteReader();
                        command_actiontypes.Dispose();
                    }

                    using (SQLiteCommand command_ruleconditions = new SQLiteCommand()) {
                        command_ruleconditions.Transaction = transaction;
                        command_ruleconditions.CommandText = "DELETE FROM ruleConditions WHERE rule_id = @id";
                        command_ruleconditions.Parameters.Add(new SQLiteParameter("@id", id));
                        command_ruleconditions.ExecuteReader();
                        command_ruleconditions.Dispose();
                    }

                    using (SQLiteCommand cmd_hots = new SQLiteCommand()) {
                        cmd_hots.Transaction = transaction;
                        cmd_hots.CommandText = "DELETE FROM hotfolders WHERE rule_id = @id";
                        cmd_hots.Parameters.Add(new SQLiteParameter("@id", id));
                        cmd_hots.ExecuteReader();
                        cmd_hots.Dispose();
                    }

                    using (SQLiteCommand command_rule = new SQLiteCommand()) {
                        command_rule.Transaction = transaction;
                        command_rule.CommandText = "DELETE FROM rules WHERE id = @id";
                        command_rule.Parameters.Add(new SQLiteParameter("@id", id));
                        command_rule.ExecuteReader();
                        command_rule.Dispose();
                    }

                    transaction.Commit();
                    transaction.Dispose();
                }
                catch (Exception e) {
                    System.Console.WriteLine(e.Message);
                    return false;
                }
                finally {
                    connect.Close();
                }
            }
            return true;
        }

        /// <summary>
        /// Returns true when some rule other than rule_id already has exactly this name, so passing
        /// a rule's own id lets its unchanged name pass. On any error it prints the message and
        /// returns false.
        /// </summary>
        public static bool IsDuplicateName(int rule_id, string name) {
            bool isDupe = false;  // assume not a dupe  
            string password = DbManager.GetDefaultPassword();
            using (SQLiteConnection connect = DbManager.GetConnection(password)) {
                try {
                    connect.Open();

                    using (SQLiteCommand cmd = new SQLiteCommand("SELECT id FROM rules WHERE name = @name and id != @id", connect)) {
                        cmd.Parameters.Add(new SQLiteParameter("@name", name));
                        cmd.Parameters.Add(new SQLiteParameter("@id", rule_id));
                        using (SQLiteDataReader r = cmd.ExecuteReader()) {
                            if (r.HasRows) {
                                // set return valye has dupe
                                isDupe = true;
                            }
                            // else no dupe
                        }
                        cmd.Dispose();
                    }
                }
                catch (Exception e) {
                    System.Console.WriteLine(e.Message);
                }
                finally {
                    connect.Close();
                }
            }
            return isDupe;
        }

        /// <summary>
        /// Loads the rule in copy mode, so an inactive rule can be checked and blank folders and
        /// conditions count toward the totals. A rule is valid when it has at least one folder and,
        /// unless its condition type id is 1, at least one condition. For example, type 2 with one
        /// folder and no conditions is invalid. A missing rule makes the [0] index throw, and the
        /// catch passes that exception on to the caller.
        /// </summary>
        public static bool isValid(int rule_id) {
            try {
                bool isGood = true;
                Rule rule = Rule.GetAllForProcessing("copy", rule_id)[0];
                if (rule.Folders.Count == 0) return false;
                if (rule.Type.Id != 1 && rule.Conditions.Count == 0) return false;
                return isGood;
            }
            catch (Exception e) {
                throw e;
            }
        }

    }
}
