/*
 * Writes FunctionList rows in the current user's data source through parameterized SQL. After
 * every statement it clears that data source's FunctionCacheManager entry, so cached descriptions
 * and menu codes are reloaded on the next read.
 */
using System;
using System.Data.SqlClient;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Mutex.DTO;

namespace Ufida.T.EAP.Mutex.BE
{
    /// <summary>
    /// 功能列表（当前用户数据源的 EAP_FunctionList）
    /// </summary>
    public class FunctionListBE
    {
        /// <summary>
        /// The cache reset sits in finally, so it also runs after a failed statement. The return
        /// value is the affected row count.
        /// </summary>
        private int Execute(string sql, params SqlParameter[] paras)
        {
            string ds = TPContext.Current.User.DataSource;
            DBSession session = DBSessionFactory.getUserCtrlTranSession(ds);
            try
            {
                return session.executeNonQuery(sql, paras);
            }
            finally
            {
                session.close();
                FunctionCacheManager.ResetCache(ds);
            }
        }

        public bool AddFunction(Eap_FunctionListDTO fDto)
        {
            // A missing ID gets a new GUID string. It is written back to the DTO so the caller
            // holds the key that was stored.
            if (string.IsNullOrEmpty(fDto.ID))
            {
                fDto.ID = Guid.NewGuid().ToString();
            }
            return Execute("insert into EAP_FunctionList(ID,FunctionCode,MenuCode,Description) values(@ID,@FunctionCode,@MenuCode,@Description)",
                new SqlParameter("@ID", fDto.ID), new SqlParameter("@FunctionCode", fDto.FunctionCode),
                new SqlParameter("@MenuCode", (object)fDto.MenuCode ?? DBNull.Value), new SqlParameter("@Description", (object)fDto.Description ?? DBNull.Value)) > 0;
        }

        public bool UpateFunction(Eap_FunctionListDTO fDto)
        {
            // Rows are matched by ID. False means no row had that ID.
            return Execute("update EAP_FunctionList set FunctionCode=@FunctionCode,MenuCode=@MenuCode,Description=@Description where ID=@ID",
                new SqlParameter("@ID", fDto.ID), new SqlParameter("@FunctionCode", fDto.FunctionCode),
                new SqlParameter("@MenuCode", (object)fDto.MenuCode ?? DBNull.Value), new SqlParameter("@Description", (object)fDto.Description ?? DBNull.Value)) > 0;
        }

        public bool DeleteFunction(string flID)
        {
            return Execute("delete from EAP_FunctionList where ID=@ID", new SqlParameter("@ID", flID)) > 0;
        }
    }
}
