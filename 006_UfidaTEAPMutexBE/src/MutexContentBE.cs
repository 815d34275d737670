/*
 * Maintains MutexContent rows in the current user's data source. It adds rows with a duplicate
 * check, updates them, deletes by ID or by function tag, and reads all rows straight from the
 * database. Each write goes through Execute, which clears that data source's
 * MutexContentCacheManager entry afterward so relation lookups reload.
 */
using System;
using System.Data.SqlClient;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Mutex.DTO;

namespace Ufida.T.EAP.Mutex.BE
{
    /// <summary>
    /// 互斥内容（当前用户数据源的 EAP_MutexContent）
    /// </summary>
    public class MutexContentBE
    {
        /// <summary>
        /// SET list for UpdateMutex. ID is left out because it is the WHERE key.
        /// </summary>
        private const string Columns = "FunctionTag=@FunctionTag,MutexFunction=@MutexFunction,MutexType=@MutexType,State=@State";

        /// <summary>
        /// Builds a fresh array on each call because a SqlParameter can belong to only one
        /// command's collection, and AddMutex calls it twice. State is sent as its integer value.
        /// </summary>
        private static SqlParameter[] GetParas(EAP_MutexContentDTO mDto)
        {
            return new SqlParameter[] { new SqlParameter("@ID", mDto.ID), new SqlParameter("@FunctionTag", mDto.FunctionTag),
                new SqlParameter("@MutexFunction", (object)mDto.MutexFunction ?? DBNull.Value), new SqlParameter("@MutexType", mDto.MutexType), new SqlParameter("@State", (int)mDto.State) };
        }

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
                MutexContentCacheManager.ResetCache(ds);
            }
        }

        /// <summary>
        /// 添加互斥；同一互斥已存在时不添加，返回已有的互斥信息
        /// </summary>
        public MutexMsgInfo AddMutex(EAP_MutexContentDTO mDto, out bool isSucceed)
        {
            if (string.IsNullOrEmpty(mDto.ID))
            {
                mDto.ID = Guid.NewGuid().ToString();
            }
            DBSession session = DBSessionFactory.getUserCtrlTranSession(TPContext.Current.User.DataSource);
            int count;
            try
            {
                // The duplicate check looks at FunctionTag, MutexFunction and MutexType only. ID
                // and State are ignored.
                count = session.getCount("EAP_MutexContent", "FunctionTag=@FunctionTag and MutexFunction=@MutexFunction and MutexType=@MutexType", GetParas(mDto));
            }
            finally
            {
                session.close();
            }
            isSucceed = count == 0;
            // On a duplicate nothing is written. The returned info is built from the request: its
            // FunctionTag carries the requested MutexFunction, and RegFunctionTag carries the
            // requested FunctionTag.
            if (!isSucceed)
            {
                MutexMsgInfo info = new MutexMsgInfo();
                info.MutexType = mDto.MutexType;
                info.FunctionTag = mDto.MutexFunction;
                info.RegFunctionTag = mDto.FunctionTag;
                return info;
            }
            Execute("insert into EAP_MutexContent(ID,FunctionTag,MutexFunction,MutexType,State) values(@ID,@FunctionTag,@MutexFunction,@MutexType,@State)", GetParas(mDto));
            // Null signals a successful insert, and isSucceed already holds true.
            return null;
        }

        public bool UpdateMutex(EAP_MutexContentDTO mDto)
        {
            return Execute("update EAP_MutexContent set " + Columns + " where ID=@ID", GetParas(mDto)) > 0;
        }

        public bool DeleteMutex(string mcID)
        {
            return Execute("delete from EAP_MutexContent where ID=@ID", new SqlParameter("@ID", mcID)) > 0;
        }

        public bool DeleteAsFunctionTag(string functionTag)
        {
            // Removes every mutex row registered for the tag, whatever its type.
            return Execute("delete from EAP_MutexContent where FunctionTag=@FunctionTag", new SqlParameter("@FunctionTag", functionTag)) > 0;
        }

        public UFTable GetMutexContent()
        {
            DBSession session = DBSessionFactory.getUserCtrlTranSession(TPContext.Current.User.DataSource);
            try
            {
                // Reads the database directly rather than the cache, and includes ID.
                return session.findTable("select ID,FunctionTag,MutexFunction,MutexType,State from EAP_MutexContent");
            }
            finally
            {
                session.close();
            }
        }
    }
}
