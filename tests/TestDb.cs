using System;
using DBUtil;

namespace dorvatra.tests
{
    /// <summary>
    /// The test database that run-tests.sh creates from the schema script.
    /// </summary>
    public static class TestDb
    {
        private static Db db;

        public static Db Open()
        {
            if (db == null)
            {
                db = new Db(Environment.GetEnvironmentVariable("DORVATRA_TEST_DB"), 0, "SYSDBA",
                    Environment.GetEnvironmentVariable("DORVATRA_TEST_PASSWORD"));
            }
            return db;
        }

        public static int NewProject(string nm)
        {
            int id = Open().GetId("projects");
            Open().ExecSQLP("insert into projects (id, nm) values (@p1, @p2)", new object[] { id, nm });
            return id;
        }
    }
}
