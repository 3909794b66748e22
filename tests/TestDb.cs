using System;
using System.IO;
using DBUtil;
using Xunit;

// The tests share the program's one database connection, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace dorvatra.tests
{
    /// <summary>
    /// Starts the program's data path once, as App does, on the test database that
    /// run-tests.sh creates from the schema script: an ini file naming the database, then
    /// App.Init.
    /// </summary>
    public static class TestDb
    {
        private static readonly object sync = new object();
        private static bool started;

        public static Db Open()
        {
            lock (sync)
            {
                if (!started)
                {
                    string ini = Path.Combine(Path.GetTempPath(), "dorvatra-test.ini");
                    File.WriteAllText(ini, "[Common]\nDbPath=" + Environment.GetEnvironmentVariable("DORVATRA_TEST_DB") +
                        "\nDbUser=SYSDBA\nDbPassword=" + Environment.GetEnvironmentVariable("DORVATRA_TEST_PASSWORD") + "\nLanguage=ru-RU\n");
                    App.Init(new IniFile(ini));
                    App.LoadReferenceData();
                    started = true;
                }
                return App.db;
            }
        }

        /// <summary>
        /// Runs a statement of a test's own data, failing the test when the statement fails.
        /// </summary>
        public static void Exec(string sql, params object[] p)
        {
            ResultQuery r = Open().ExecSQLP(sql, p, true, false);
            Assert.False(r.bError, sql + " " + r.ErrorText);
        }

        public static int NewProject(string nm)
        {
            int id = Open().GetId("projects");
            Open().ExecSQLP("insert into projects (id, nm) values (@p1, @p2)", new object[] { id, nm });
            return id;
        }
    }
}
