/*
 * Stores and reads back the connection settings of a server's enterprises in the AA_Project table
 * of the cloud database. SetHost builds one T-SQL upsert script keyed on the enterprise code. It
 * runs that script once per enterprise inside a single transaction, and after the commit it pushes
 * each enterprise into NCacheManager. GetHost looks up the row of the first enterprise and copies
 * its values into the dto it was given. What SetHost writes as Name, Disabled and ConnectedUrl,
 * GetHost reads back as MAC, CanDirectConnect and CanConnectUrl.
 */
using System;
using System.Data;
using System.Text;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Logging;
using Ufida.T.EAP.NetJoin.DTO;
using Ufida.T.EAP.NetJoin.Utility;
using System.Data.SqlClient;

namespace Ufida.T.EAP.NetJoin.BE
{
	public class IPRecive
	{
        /// <summary>
        /// Static, so it is shared by every instance; both methods log only the exception message
        /// here before rethrowing.
        /// </summary>
        private static readonly ILog logService = LogManager.GetLogger("IPWebServer.log", typeof(IPRecive).ToString());
        /// <summary>
        /// 云端本地化配置iP信息
        /// </summary>
        public void SetHost(ConfigItem dto)
        { 
            // The script inserts a row with a new id and fixed idclass and idMarketingOrgan values
            // when no row has the code, and otherwise updates the row. The same text is reused for
            // every enterprise, and only the parameter values change.
            StringBuilder builder = new StringBuilder();
            builder.Append("if not exists(select id from aa_project where code=@enterpriseId) ").Append("\r\n");
            builder.Append("begin ").Append("\r\n");
            builder.Append(" insert into [AA_Project](id,Name,disabled,idclass,madeDate,Host,updated,TplusVersionNo,idMarketingOrgan,updatedBy,LoginUrl,Code,TplusVersion,Port,productVersion,ConnectedUrl) values(@id,@mac,@Disabled,'3c1a68ab-2c67-453f-962a-a3d8010f3248',GetDate(),@host,GetDate(),@TplusVersionNo,'4ad74463-e871-4dc1-beb0-6e6eaa0a6386','sys',@url,@enterpriseId,@TplusVersion,@Port,@ProductVersion,@ConnectedUrl); ").Append("\r\n");
            builder.Append("end ").Append("\r\n");
            builder.Append("else ").Append("\r\n");
            builder.Append("begin ").Append("\r\n");
            // The update matches on Code and leaves id alone, so @id is used only when a row is
            // inserted.
            builder.Append("update AA_Project set Name=@mac,Code=@enterpriseId,host=@host,port=@port,loginUrl=@url,TplusVersion=@TplusVersion,TplusVersionNo=@TplusVersionNo,updated=GetDate(),ProductVersion=@ProductVersion,Disabled=@Disabled,ConnectedUrl=@ConnectedUrl where Code=@enterpriseId ").Append("\r\n");
            builder.Append("end ").Append("\r\n");

            //更新或插入到中心数据库
            SqlParameter[] parameters = new SqlParameter[11];
            SqlParameter parameter = null;
            parameter = new SqlParameter();
            parameter.ParameterName = "@id";
            parameter.IsNullable = false;
            parameter.SqlDbType = SqlDbType.NVarChar;
            parameter.Direction = ParameterDirection.Input;
            // Generated once per call, before the loop, so every enterprise in this call gets the
            // same value.
            parameter.Value = ObjectID.NewObjectID().ToString();
            parameters[0] = parameter;

            parameter = new SqlParameter();
            parameter.ParameterName = "@mac";
            parameter.IsNullable = false;
            parameter.SqlDbType = SqlDbType.NVarChar;
            parameter.Direction = ParameterDirection.Input;
            parameter.Value = dto.TPServer.MAC;
            parameters[1] = parameter;

            parameter = new SqlParameter();
            parameter.ParameterName = "@host";
            parameter.IsNullable = false;
            parameter.SqlDbType = SqlDbType.NVarChar;
            parameter.Direction = ParameterDirection.Input;
            parameter.Value = dto.NativeHost;
            parameters[2] = parameter;

            parameter = new SqlParameter();
            parameter.ParameterName = "@port";
            parameter.IsNullable = false;
            parameter.SqlDbType = SqlDbType.NVarChar;
            parameter.Direction = ParameterDirection.Input;
            // The port is sent as text, and GetHost turns it back into an int with
            // Convert.ToInt32.
            parameter.Value = dto.NativePort;
            parameters[3] = parameter;

            parameter = new SqlParameter();
            parameter.ParameterName = "@url";
            parameter.IsNullable = false;
            parameter.SqlDbType = SqlDbType.NVarChar;
            parameter.Direction = ParameterDirection.Input;
            parameter.Value = dto.LoginUrl;
            parameters[4] = parameter;

            parameter = new SqlParameter();
            parameter.ParameterName = "@disabled";
            parameter.IsNullable = false;
            parameter.SqlDbType = SqlDbType.Bit;
            parameter.Direction = ParameterDirection.Input;
            // disabled含义跟DirectConnect是相反的
            parameter.Value = !dto.CanDirectConnect;
            parameters[9] = parameter;

            // 添加离线访问地址
            parameter = new SqlParameter();
            parameter.ParameterName = "@ConnectedUrl";
            parameter.IsNullable = false;
            parameter.SqlDbType = SqlDbType.NVarChar;
            parameter.Direction = ParameterDirection.Input;
            parameter.Value = dto.CanConnectUrl;
            parameters[10] = parameter;


            // This is a transactional session on the cloud database named in the configuration, so
            // all enterprise writes below succeed or fail together.
            DBSession session = DBSessionFactory.getUserCtrlTranSession(ConfigManager.GetInstance().GetConfig().CldServer.DataBase);

            try
            {
                session.beginTransaction();
                // With an empty Enterprise list the loop does nothing and the commit writes no
                // rows.
                foreach (EnterpriseInfo enterpriseInfo in dto.TPServer.Enterprise)
                {
                    // New parameter objects replace the previous enterprise's ones in slots 5 to 8
                    // on each pass.
                    parameter = new SqlParameter();
                    parameter.ParameterName = "@enterpriseId";
                    parameter.IsNullable = false;
                    parameter.SqlDbType = SqlDbType.NVarChar;
                    parameter.Direction = ParameterDirection.Input;
                    parameter.Value = enterpriseInfo.EntId;
                    parameters[5] = parameter;

                    parameter = new SqlParameter();
                    parameter.ParameterName = "@TplusVersion";
                    parameter.IsNullable = false;
                    parameter.SqlDbType = SqlDbType.NVarChar;
                    parameter.Direction = ParameterDirection.Input;
                    parameter.Value = enterpriseInfo.TplusVersion;
                    parameters[6] = parameter;

                    // 添加T+版本号
                    parameter = new SqlParameter();
                    parameter.ParameterName = "@TplusVersionNo";
                    parameter.IsNullable = false;
                    parameter.SqlDbType = SqlDbType.NVarChar;
                    parameter.Direction = ParameterDirection.Input;
                    parameter.Value = enterpriseInfo.TplusVersionNo;
                    parameters[7] = parameter;

                    parameter = new SqlParameter();
                    parameter.ParameterName = "@ProductVersion";
                    parameter.IsNullable = false;
                    parameter.SqlDbType = SqlDbType.NVarChar;
                    parameter.Direction = ParameterDirection.Input;
                    parameter.Value = enterpriseInfo.ProductVersion;
                    parameters[8] = parameter;

                    session.executeNonQuery(builder.ToString(), parameters);
                }
                // The commit comes before the cache loop, so the cache is filled only with rows
                // that were saved. If any statement fails, control jumps to the catch and no cache
                // entry is set.
                session.commit();
                foreach (EnterpriseInfo enterpriseInfo in dto.TPServer.Enterprise)
                {
                    NCacheManager.SetEnterpriseInfo(enterpriseInfo.EntId, enterpriseInfo);
                }
                session.close();
            }
            catch (Exception ex)
            {
                // Every statement of this call is undone, then the message is logged and the
                // original exception is rethrown with its stack intact.
                session.rollback();
                logService.Error(ex.Message);
                throw;
            }
            finally
            {
                // Runs on both the success and the failure path.
                session.close();

            }
        }

        public ConfigItem GetHost(ConfigItem dto)
        {
            // At least one enterprise is required, and only the first is looked up. A null EntId
            // becomes an empty string, and single quotes are doubled, so a'b becomes 'a''b' inside
            // the literal.
            string querySql = @"select name,code,host,port,loginUrl,disabled,ConnectedUrl from AA_Project where code='" + (dto.TPServer.Enterprise[0].EntId ?? string.Empty).Replace("'", "''") + "'";

            DataTable dataTable = new DataTable();
            // A plain session with no transaction, used only for this one read.
            DBSession session = DBSessionFactory.getDBSession(ConfigManager.GetInstance().GetConfig().CldServer.DataBase);
            try
            {
                dataTable = session.findDataTable(querySql);
                // When no row matches, the dto is returned with its values unchanged. When several
                // rows match, only the first is used.
                if (dataTable.Rows.Count > 0)
                {

                    dto.NativeHost = dataTable.Rows[0]["host"].ToString();
                    dto.LoginUrl = dataTable.Rows[0]["loginUrl"].ToString();
                    dto.TPServer.MAC = dataTable.Rows[0]["name"].ToString();

                    dto.NativePort = Convert.ToInt32(dataTable.Rows[0]["Port"]);

                    // Negating disabled restores the CanDirectConnect meaning that SetHost
                    // inverted on write.
                    dto.CanDirectConnect = !Convert.ToBoolean(dataTable.Rows[0]["disabled"]);

                    // 添加离线访问地址
                    dto.CanConnectUrl = Convert.ToString(dataTable.Rows[0]["ConnectedUrl"]);
                }
            }

            catch (Exception ex)
            {
                logService.Error(ex.Message);
                throw;
            }
            // Returns the same instance that was passed in, now filled with the stored values.
            return dto;
        }

    }
}
