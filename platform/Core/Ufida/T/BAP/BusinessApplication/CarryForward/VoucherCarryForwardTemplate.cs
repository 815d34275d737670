/*
 * Supports carrying vouchers forward into a new-year account. A derived class sets voucherDTOType,
 * and SetState passes the ids from GetNonCarryForwardIdsBySelf to SetNonCarryForwardState; both do
 * nothing here unless overridden. The three-argument GetNonCarryForwardIdsByUp reads the source
 * account for vouchers whose details came from given upstream vouchers. CarryForward and
 * UpdateSelfState only write to the CarryForward log. CarryForwardDataAccess resolves a session
 * again on every property read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ufida.T.BAP.Base.CarryForward;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Session;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Logging;
using Ufida.T.EAP.Interface;
using Ufida.T.SM.PeriodSetting.DTO;

namespace Ufida.T.BAP.BusinessApplication.CarryForward
{
    /// <summary>
    /// 单据结转的模板：SetState 标出不结转的单据；CarryForward 把单据复制到新年度账套——复制是平台的工作，这里是记日志的替身。
    /// 源/目标账套取自会话（CarryForward_SrcAccountDBInfo / CarryForward_TargerAccountDBInfo），缺时为当前账套。
    /// </summary>
    public abstract class VoucherCarryForwardTemplate : IVoucherCarryForward
    {
        static readonly ILog log = LogManager.GetLogger("CarryForward");
        protected Type voucherDTOType;
        protected Type voucherDetailDTOType;
        private CarryForwardDataAccess dataAccess;

        /// <summary>
        /// Created on first use and then kept, so every session read on this template goes through
        /// the same data-access object.
        /// </summary>
        public CarryForwardDataAccess DataAccess { get { return dataAccess ?? (dataAccess = new CarryForwardDataAccess()); } }
        protected DBSession OldDBSession { get { return DataAccess.OldDBSession; } }
        protected DBSession NewDBSession { get { return DataAccess.NewDBSession; } }

        /// <summary>模块 module 的 DTO 类型（按全名在程序里找；没有时为 null）</summary>
        protected Type GetType(string module, string typeName)
        {
            return ServiceFactory.ProgramTypes().FirstOrDefault(t => t.FullName == typeName);
        }

        protected virtual IList<string> GetNonCarryForwardIdsBySelf() { return new List<string>(); }
        protected virtual IList<string> GetNonCarryForwardIdsByUp(IList<string> upVoucherIds, int idSourceVoucherType) { return new List<string>(); }

        /// <summary>上游单据 upVoucherIds 未结转时，引用它们的本环节单据（明细的来源单据）的 id</summary>
        protected IList<string> GetNonCarryForwardIdsByUp(IList<string> upVoucherIds, Type detailDTOType, int idSourceVoucherType)
        {
            // Returns an empty list without querying for a null or empty id list, which also keeps
            // an empty IN list out of the SQL.
            if (upVoucherIds == null || upVoucherIds.Count == 0) return new List<string>();
            // The selected column is "id" followed by the voucher DTO type's name, so
            // voucherDTOType must be set before this runs; a type named Foo gives "select distinct
            // idFoo".
            DataTable dt = OldDBSession.findDataTable("select distinct id" + voucherDTOType.Name + " from " + MetaData.GetTableName(detailDTOType) + " where idsourcevouchertype=" + idSourceVoucherType
                + " and sourceVoucherId" + CarryForwardSqlGenerator.InStringFromArray(upVoucherIds));
            return dt.Rows.Cast<DataRow>().Select(r => Convert.ToString(r[0])).ToList();
        }
        protected virtual void SetNonCarryForwardState(IList<string> nonCarryForwardIds) { }

        public virtual void SetState()
        {
            SetNonCarryForwardState(GetNonCarryForwardIdsBySelf());
        }

        public virtual void CarryForward()
        {
            // Logs the runtime class name when no voucher DTO type was set.
            log.Info("carry forward " + (voucherDTOType == null ? GetType().Name : voucherDTOType.Name));
        }

        /// <summary>标出不结转的单据：记日志的替身（状态字段由平台按单据元数据写）</summary>
        protected void UpdateSelfState(IList<string> nonCarryForwardIds)
        {
            // A null id list is logged as an empty list.
            log.Info(GetType().Name + " non carry-forward: " + string.Join(",", nonCarryForwardIds ?? new List<string>()));
        }
    }

    /// <summary>结转的数据访问：源（旧）账套与目标（新）账套的会话</summary>
    public class CarryForwardDataAccess
    {
        static DBSession Of(string key)
        {
            DBInfo info = SessionManager.getSession()[key] as DBInfo;
            // When the key is absent or holds something other than a DBInfo, the as-cast yields
            // null and the default session is used.
            return info == null ? DBSessionFactory.getDBSession() : DBSessionFactory.getDBSession(info.DataSource);
        }

        public DBSession OldDBSession { get { return Of("CarryForward_SrcAccountDBInfo"); } }
        public DBSession NewDBSession { get { return Of("CarryForward_TargerAccountDBInfo"); } }

        public DataTable ExecuteTable(DBSession session, IList<string> sqlList)
        {
            DataTable dt = null;
            foreach (string sql in sqlList)
            {
                DataTable t = session.findDataTable(sql);
                // Rows from the later queries are merged into the table of the first, and an empty
                // statement list gives a new empty table.
                if (dt == null) dt = t; else dt.Merge(t);
            }
            return dt ?? new DataTable();
        }
    }
}
