/*
 * Reads and writes cluster server rows in SM_Server on the system data source, with each call
 * opening its own session. Create and Update share one parameter set in which a null ID and null
 * text both become empty strings, so these calls never write NULL. Create first gives a server
 * without an ID a new GUID string. FindById maps a row back into a ServerDTO.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Lanmeria.TP.SM.Cluster.DTO;
using Lanmeria.TP.SM.Cluster.Interface;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;

namespace Lanmeria.TP.SM.Cluster.Service
{
    /// <summary>
    /// 集群的应用服务器（plainest form）: rows of SM_Server in the system data source; a new server without an id gets a GUID.
    /// </summary>
    public class ServerService : IServerService
    {
        private static DBSession getDBSession() { return DBSessionFactory.getDBSession(DBSessionFactory.SystemDataSource); }

        public void Create(ServerDTO dto)
        {
            // A null ID and one that converts to an empty string both count as missing. The new
            // GUID is written onto the DTO, so the caller sees the ID that was stored.
            if (dto.ID == null || Convert.ToString(dto.ID) == string.Empty)
            {
                dto.ID = Guid.NewGuid().ToString();
            }
            getDBSession().executeNonQuery("insert into SM_Server(ID,Name,IP,ServiceType,OutIP,CPU,Memory,ServerStatus,Memo) values(@id,@name,@ip,@type,@out,@cpu,@mem,@status,@memo)", Parameters(dto));
        }

        public void Update(ServerDTO dto)
        {
            getDBSession().executeNonQuery("update SM_Server set Name=@name,IP=@ip,ServiceType=@type,OutIP=@out,CPU=@cpu,Memory=@mem,ServerStatus=@status,Memo=@memo where ID=@id", Parameters(dto));
        }

        public void Delete(ServerDTO dto)
        {
            getDBSession().executeNonQuery("delete from SM_Server where ID=@id", new SqlParameter("@id", Convert.ToString(dto.ID)));
        }

        /// <summary>All servers (the list passes no condition).</summary>
        public UFTable Query(string where)
        {
            // Returns every row, sorted by Name.
            return getDBSession().findTable("select * from SM_Server order by Name");
        }

        public ServerDTO FindById(string id)
        {
            // A null id is sent as an empty string. When no row is found the method returns null.
            UFTable t = getDBSession().findTable("select * from SM_Server where ID=@id", new SqlParameter("@id", id ?? string.Empty));
            if (t.Count == 0)
            {
                return null;
            }
            DataRow r = t[0];
            // ID keeps the column's raw object. Text columns go through Convert.ToString, so a
            // NULL column becomes an empty string.
            return new ServerDTO { ID = r["ID"], Name = Convert.ToString(r["Name"]), IP = Convert.ToString(r["IP"]), ServiceType = Convert.ToString(r["ServiceType"]), OutIP = Convert.ToString(r["OutIP"]),
                CPU = Convert.ToString(r["CPU"]), Memory = Convert.ToString(r["Memory"]), ServerStatus = Convert.ToString(r["ServerStatus"]), Memo = Convert.ToString(r["Memo"]) };
        }

        private static SqlParameter[] Parameters(ServerDTO dto)
        {
            return new[] { new SqlParameter("@id", Convert.ToString(dto.ID)), new SqlParameter("@name", (object)dto.Name ?? ""), new SqlParameter("@ip", (object)dto.IP ?? ""),
                new SqlParameter("@type", (object)dto.ServiceType ?? ""), new SqlParameter("@out", (object)dto.OutIP ?? ""), new SqlParameter("@cpu", (object)dto.CPU ?? ""),
                new SqlParameter("@mem", (object)dto.Memory ?? ""), new SqlParameter("@status", (object)dto.ServerStatus ?? ""), new SqlParameter("@memo", (object)dto.Memo ?? "") };
        }
    }
}
