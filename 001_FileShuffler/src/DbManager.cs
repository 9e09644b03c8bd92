using System;
using System.Data.SQLite;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace FileShuffler
{
    /// <summary>
    /// The program's SQLite database, FileShuffler.db3 beside the executable: made when missing, brought up to the
    /// tables and settings rows the program reads, and the cipher of the folder passwords kept in hotFolders.passwd.
    /// </summary>
    public static class DbManager
    {
        internal static string DatabaseFile { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FileShuffler.db3");

        // Tables as the program's SQL uses them; settings are only ever UPDATEd, so their rows must exist.
        private const string Schema = @"
CREATE TABLE IF NOT EXISTS params (name TEXT PRIMARY KEY, value TEXT);
CREATE TABLE IF NOT EXISTS rules (id INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT NOT NULL, conditionTypeID INTEGER, processType TEXT, isActive INTEGER, created TEXT, modified TEXT, last_processed_date TEXT NOT NULL);
CREATE TABLE IF NOT EXISTS hotFolders (id INTEGER PRIMARY KEY AUTOINCREMENT, rule_id INTEGER, folder TEXT, username TEXT, passwd TEXT, Include_subfolders INTEGER NOT NULL, ftp_fingerprint TEXT, private_key_file TEXT);
CREATE TABLE IF NOT EXISTS ruleConditions (id INTEGER PRIMARY KEY AUTOINCREMENT, rule_id INTEGER, ruleTypeID INTEGER, conditionID INTEGER, searchString TEXT, dateTypeID INTEGER NOT NULL, dateValue TEXT, OlderThan INTEGER);
CREATE TABLE IF NOT EXISTS actionTypes (id INTEGER PRIMARY KEY AUTOINCREMENT, rule_id INTEGER, moveTypeID INTEGER, fileExistsAction TEXT, folder TEXT NOT NULL, action_filename TEXT);
CREATE TABLE IF NOT EXISTS logs (id INTEGER PRIMARY KEY AUTOINCREMENT, rule_id INTEGER, fromFilename TEXT, toFilename TEXT, note TEXT NOT NULL, transaction_id INTEGER, created TEXT);
CREATE TABLE IF NOT EXISTS processedFiles (id INTEGER PRIMARY KEY AUTOINCREMENT, rule_id INTEGER, log_id INTEGER, filename TEXT, checksum TEXT, FileCreated TEXT, FileModified TEXT, created TEXT);
INSERT OR IGNORE INTO params (name, value) VALUES ('automated_interval_seconds', '10'), ('months_old', '6'),
  ('file_copy_delay_seconds', '1'), ('display_barcode_result_type', 'none'), ('copy_duplicates', '0'),
  ('copy_order', 'modified_date'), ('barcode_scanner_ignore_start', '0'), ('barcode_scanner_ignore_end', '0'),
  ('window_position', '');";

        // Key of the folder-password cipher (AES-256, a fresh IV in front of each value).
        private static readonly byte[] PasswordKey = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("FileShuffler hot folder passwords"));

        /// <summary>Makes the database file when it is missing.</summary>
        public static void Initialize()
        {
            if (!File.Exists(DatabaseFile))
                SQLiteConnection.CreateFile(DatabaseFile);
        }

        /// <summary>Adds the tables and settings rows that the database lacks.</summary>
        public static void CheckForUpdates()
        {
            using (SQLiteConnection conn = GetConnection(GetDefaultPassword()))
            {
                conn.Open();
                using (SQLiteCommand comm = new SQLiteCommand(Schema, conn))
                    comm.ExecuteNonQuery();
            }
        }

        /// <summary>The database has no password.</summary>
        public static string GetDefaultPassword()
        {
            return "";
        }

        /// <summary>A connection to the database, not yet opened (the database has no password).</summary>
        public static SQLiteConnection GetConnection(string password)
        {
            return new SQLiteConnection("Data Source=" + DatabaseFile);
        }

        public static string Encrypt(string text)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = PasswordKey;
                aes.GenerateIV();
                byte[] plain = Encoding.UTF8.GetBytes(text);
                byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
                byte[] all = new byte[aes.IV.Length + cipher.Length];
                aes.IV.CopyTo(all, 0);
                cipher.CopyTo(all, aes.IV.Length);
                return Convert.ToBase64String(all);
            }
        }

        public static string Decrypt(string text)
        {
            byte[] all = Convert.FromBase64String(text);
            using (Aes aes = Aes.Create())
            {
                aes.Key = PasswordKey;
                byte[] iv = new byte[16];
                Array.Copy(all, iv, 16);
                aes.IV = iv;
                return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(all, 16, all.Length - 16));
            }
        }

        /// <summary>"Left Top Width Height" as last saved, or "".</summary>
        public static string GetWindowPositoin()
        {
            using (SQLiteConnection conn = GetConnection(GetDefaultPassword()))
            {
                conn.Open();
                using (SQLiteCommand comm = new SQLiteCommand("SELECT value FROM params WHERE name = 'window_position'", conn))
                    return comm.ExecuteScalar() as string ?? "";
            }
        }

        public static void UpdateWindowPosition(string position)
        {
            using (SQLiteConnection conn = GetConnection(GetDefaultPassword()))
            {
                conn.Open();
                using (SQLiteCommand comm = new SQLiteCommand("UPDATE params SET value = @val WHERE name = 'window_position'", conn))
                {
                    comm.Parameters.Add(new SQLiteParameter("@val", position));
                    comm.ExecuteNonQuery();
                }
            }
        }
    }
}
