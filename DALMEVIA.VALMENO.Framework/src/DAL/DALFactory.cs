/*
 * Picks the IDAL implementation from the database type. SQLite gives a SQLiteDAL built with the
 * connection string, and any other value gives null.
 */
using DALMEVIA.DAL;

namespace DALMEVIA.VALMENO.DAL
{
    /// <summary>
    /// 按数据库类型创建 DAL
    /// </summary>
    public static class DALFactory
    {
        public static IDAL CreateDAL(DBTypeEnum dbType, string connectionString)
        {
            switch (dbType)
            {
                case DBTypeEnum.SQLite:
                    return new SQLiteDAL(connectionString);
                default:
                    return null;
            }
        }
    }
}
