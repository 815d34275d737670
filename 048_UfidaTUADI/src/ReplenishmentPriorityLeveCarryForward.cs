/*
 * Copies every row of the table behind ReplenishmentPriorityLevelDTO from the database this
 * session runs in into the target account database at period close. The table name comes from DTO
 * metadata in both methods, so the DTO type is the single place that fixes which table is used.
 * GetNonCarryForwardIdsBySelf returns all its ids, and SetNonCarryForwardState does nothing.
 * CarryForward sends one batch: an identity check, then INSERT…SELECT, with IDENTITY_INSERT on
 * around it when needed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using Ufida.T.BAP.BusinessApplication.CarryForward;
using Ufida.T.BAP.Base.CarryForward;
using Ufida.T.BAP.Base.DataAccess;
using Ufida.T.EAP.Exp;
using Ufida.T.SM.PeriodSetting.DTO;
using Ufida.T.EAP.Logging;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.DataStruct.Entity;
using Ufida.T.EAP.Aop.Session;

using Ufida.T.DI.DTO;
using Ufida.T.DI.DrivenProcess;
using Ufida.T.DI.DTO.RRA;
using Ufida.T.DI.DataAccess.RRAMO;


namespace Ufida.T.UA.DI
{
    /// <summary>
    /// RRA参数个性期间结转
    /// </summary>
    public class ReplenishmentPriorityLeveCarryForward : VoucherCarryForwardTemplate
    {
        /// <summary>
        /// 构造
        /// </summary>
        public ReplenishmentPriorityLeveCarryForward()
        {
            // Only the header type is set; the queries and the copy take their table and columns
            // from it.
            voucherDTOType = GetType("DI", "Ufida.T.DI.DTO.RRA.ReplenishmentPriorityLevelDTO");
        }

        #region -- 期间结转基础 --

        /// <summary>
        /// 返回本环节的未结转状态的单据ID
        /// </summary>
        /// <returns></returns>
        protected override IList<string> GetNonCarryForwardIdsBySelf()
        {
            // Unlike its sibling classes, this method reads the table name from metadata instead
            // of a literal. Every non-blank id is returned.
            string strSql = "select id from " + Ufida.T.BAP.BusinessApplication.CarryForward.MetaData.GetTableName(voucherDTOType) + " ";

            DataTable dt = DataAccess.OldDBSession.findDataTable(strSql);
            IList<string> ids = new List<string>();
            foreach (var row in dt.Rows)
            {
                string id = ((DataRow)row)["id"].ToString();
                if (id.Trim().Length > 0)
                {
                    ids.Add(id);
                }
            }
            return ids;
        }
        /// <summary>
        /// 设置本环节的单据属性
        /// </summary>
        /// <param name="nonCarryForwardIds"></param>
        protected override void SetNonCarryForwardState(IList<string> nonCarryForwardIds)
        {
        }


        public override void CarryForward()
        {
            IList<string> insertSql = new List<string>();
            // Both sides of the copy use this list, so the source and target tables must share
            // these columns.
            string strColumn = Ufida.T.BAP.BusinessApplication.CarryForward.MetaData.GetDtoPropertyStrings(voucherDTOType);

            StringBuilder sb = new StringBuilder();
            string strTableName = Ufida.T.BAP.BusinessApplication.CarryForward.MetaData.GetTableName(voucherDTOType);
            // The target account's DataSource, from the session, acts as the database name below.
            string targetDB = (SessionManager.getSession()["CarryForward_TargerAccountDBInfo"] as DBInfo).DataSource;
            // When id is an identity column in this session's database, IDENTITY_INSERT lets the
            // explicit ids carry over.
            sb.AppendLine(" declare @IsIdentity_" + strTableName + " int; select @IsIdentity_" + strTableName + "= COUNT(*) from sys.columns where object_id = OBJECT_ID('" + strTableName + "') and name='id' and is_identity=1; "
                + " if(@IsIdentity_" + strTableName + "=1) SET IDENTITY_INSERT " + targetDB + ".dbo." + strTableName + " ON ");
            // Rows already in the target stay; the copy adds to them.
            sb.AppendLine(" INSERT INTO " + targetDB + ".dbo." + strTableName)
              .Append("(")
              .Append(strColumn)
              .Append(")")
              .Append(" SELECT ")
              .Append(strColumn)
              .Append(" FROM ")
              .Append(strTableName);
            // Switched off because only one table per session may have IDENTITY_INSERT on.
            sb.AppendLine(" if(@IsIdentity_" + strTableName + "=1) SET IDENTITY_INSERT " + targetDB + ".dbo." + strTableName + " Off; ");
            // Sent as one batch, so the declared variable is in scope for both IF checks.
            DataAccess.OldDBSession.executeNonQuery(sb.ToString());
        }
        #endregion
    }
}
