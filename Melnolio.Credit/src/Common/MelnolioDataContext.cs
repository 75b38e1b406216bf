/*
 * Maps the form table and the show-log table onto one LINQ to SQL context. Create opens the
 * context on the configured connection and creates the database on first use; the caller owns the
 * returned context and should dispose it.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;


namespace Melnolio.Credit.Common
{
    class MelnolioDataContext : DataContext
    {
        #region 表字段
        public Table<FormItem> FormItems;
        public Table<ShowLogItem> ShowLogItems;
        #endregion

        public MelnolioDataContext(string connectionString) : base(connectionString)
        {
        }

        public static MelnolioDataContext Create()
        {
            MelnolioDataContext db = new MelnolioDataContext(MelnolioConfig.DB_CONNECTION);
            if (!db.DatabaseExists())
            {
                db.CreateDatabase();
                db.SubmitChanges();
            }
            return db;
        }
    }
}
