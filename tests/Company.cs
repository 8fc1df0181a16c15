/*
 * Builds a temporary company for tests: a fresh folder, ACCPAC_DATA pointed at it, an optional
 * accpac.ini, and a SQLite database with USERS and APPS rows. It sets a process-wide environment
 * variable, so the assembly attribute turns off parallel test runs and two companies never contend
 * for ACCPAC_DATA. Dispose clears the variable and deletes the folder.
 */
using System;
using System.IO;
using Mono.Data.Sqlite;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace XQScheduler.Tests
{
    /// <summary>
    /// A stand-in company in a new folder that ACCPAC_DATA points at, made as README.md says.
    /// </summary>
    public sealed class Company : IDisposable
    {
        public const string ID = "SAMLTD";

        public Company(bool installed = true, string complexity = "0")
        {
            // A GUID in N form (32 hex digits, no dashes) keeps each folder name unique.
            Folder = Path.Combine(Path.GetTempPath(), "xq-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            Environment.SetEnvironmentVariable("ACCPAC_DATA", Folder);
            if (installed)
            {
                // IncreasedPasswordComplexity takes the complexity argument verbatim, so tests
                // pass "0" or "1".
                File.WriteAllText(Path.Combine(Folder, "accpac.ini"),
                    "[Version]\nENG=6.1A\n[Accpac]\nClientName=Sample Company Inc.\nClientID=C-1001\nIncreasedPasswordComplexity=" + complexity + "\n");
            }
            // ADMIN is stored in upper case and MIXED in mixed case so that password case rules
            // can be told apart; AR is installed at 61A, while OE is listed but not installed.
            Execute("CREATE TABLE USERS (USERID CHAR(8), PASSWORD CHAR(64));" +
                    "INSERT INTO USERS VALUES ('ADMIN', 'ADMIN'), ('MIXED', 'MiXeD');" +
                    "CREATE TABLE APPS (PGMID CHAR(2), PGMVER CHAR(3), INSTALLED INTEGER);" +
                    "INSERT INTO APPS VALUES ('AR', '61A', 1), ('OE', '62A', 0);");
        }

        public string Folder { get; }

        public void Execute(string sql)
        {
            // Each call opens its own connection to the ID-named .db file in the folder, so the
            // constructor's call is what first creates the database.
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + Path.Combine(Folder, ID + ".db") + ";Version=3"))
            using (SqliteCommand command = new SqliteCommand(sql, connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
            // The variable is cleared along with the folder, so ACCPAC_DATA never keeps pointing
            // at a deleted path.
            Environment.SetEnvironmentVariable("ACCPAC_DATA", null);
            Directory.Delete(Folder, true);
        }
    }
}
