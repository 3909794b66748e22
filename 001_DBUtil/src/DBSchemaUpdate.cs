
/*
 * Keeps the Db given to the constructor in a private field, shared across the partial class.
 */
namespace DBUtil
{
    public partial class DBSchemaUpdate
    {
        private Db DB;

        public DBSchemaUpdate(Db pDB)
        {
            DB = pDB;
        }
    }
}
