using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Ufida.T.EAP.Dal;
using Ufida.T.SM.Upgrade.Interface.UpgradeRecord;

namespace Ufida.T.SM.Service
{
    /// <summary>
    /// 碎片整理: the indexes of the account's database fragmented over 10%, and their rebuild. Both are SQL Server's own
    /// (index statistics, ALTER INDEX): on the SQL stand-in they end in its error.
    /// </summary>
    public class ManagementService : IManagement
    {
        public DataTable GetIndexFragmentation(string dsName)
        {
            return DBSessionFactory.getDBSession(dsName).findDataTable("select o.name as tablename,i.name as indexname,p.rows as [rowcount],s.index_type_desc as indextype,"
                + "s.avg_page_space_used_in_percent as indexdensity,s.avg_fragmentation_in_percent as indexfragmentation,s.page_count as pages"
                + " from sys.dm_db_index_physical_stats(DB_ID(), NULL, NULL, NULL, 'SAMPLED') s join sys.objects o on o.object_id=s.object_id"
                + " join sys.indexes i on i.object_id=s.object_id and i.index_id=s.index_id join sys.partitions p on p.object_id=s.object_id and p.index_id=s.index_id"
                + " where s.index_id>0 and s.avg_fragmentation_in_percent>@min order by s.avg_fragmentation_in_percent desc", new SqlParameter("@min", 10));
        }

        public bool IndexFragmentation(string dsName, List<DefragItem> items)
        {
            DBSession session = DBSessionFactory.getDBSession(dsName);
            foreach (DefragItem item in items)
            {
                session.executeNonQuery("ALTER INDEX [" + item.IndexName.Replace("]", "]]") + "] ON [" + item.Table.Replace("]", "]]") + "] REBUILD");
            }
            return true;
        }
    }
}
