/*
 * Copies every row of the table behind RRAOptionDTO from the database this session runs in into
 * the target account database during period close. GetNonCarryForwardIdsBySelf returns all ids in
 * DI_RRAOption, so every row is treated as still open. SetNonCarryForwardState does nothing.
 * CarryForward replaces the template's step with a single SQL batch. The table name and column
 * list come from metadata on the DTO type, and the target database name comes from the session.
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
    public class RRAOptionCarryForward : VoucherCarryForwardTemplate
    {
        /// <summary>
        /// 构造
        /// </summary>
        public RRAOptionCarryForward()
        {
            // Only the header type is set; CarryForward takes both the table name and the column
            // list from it.
            voucherDTOType = GetType("DI", "Ufida.T.DI.DTO.RRA.RRAOptionDTO");
        }

        #region -- 期间结转基础 --

        /// <summary>
        /// 返回本环节的未结转状态的单据ID
        /// </summary>
        /// <returns>本环节的未结转状态的单据ID集合</returns>
        protected override IList<string> GetNonCarryForwardIdsBySelf()
        {
            // There is no filter, so every row counts as not carried forward; rows with blank ids
            // are skipped.
            string strSql = "select id from DI_RRAOption ";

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
        /// <param name="nonCarryForwardIds">本环节的未结转状态的单据ID集合</param>
        protected override void SetNonCarryForwardState(IList<string> nonCarryForwardIds)
        {
        }


        /// <summary>
        /// The target table is not cleared first, so the copied rows are added to whatever it
        /// already holds.
        /// </summary>
        public override void CarryForward()
        {
            IList<string> insertSql = new List<string>();
            // One column list serves both the INSERT and the SELECT, so the table needs these
            // columns in both databases.
            string strColumn = Ufida.T.BAP.BusinessApplication.CarryForward.MetaData.GetDtoPropertyStrings(voucherDTOType);

            StringBuilder sb = new StringBuilder();
            string strTableName = Ufida.T.BAP.BusinessApplication.CarryForward.MetaData.GetTableName(voucherDTOType);
            // The target account's DataSource, read from the session, is used as the database name
            // in the three-part names below.
            string targetDB = (SessionManager.getSession()["CarryForward_TargerAccountDBInfo"] as DBInfo).DataSource;
            // The identity check reads sys.columns in the database this session runs in. When id
            // is an identity column, IDENTITY_INSERT is switched on so the explicit id values are
            // copied and ids match in both databases.
            sb.AppendLine(" declare @IsIdentity_" + strTableName + " int; select @IsIdentity_" + strTableName + "= COUNT(*) from sys.columns where object_id = OBJECT_ID('" + strTableName + "') and name='id' and is_identity=1; "
                + " if(@IsIdentity_" + strTableName + "=1) SET IDENTITY_INSERT " + targetDB + ".dbo." + strTableName + " ON ");
            sb.AppendLine(" INSERT INTO " + targetDB + ".dbo." + strTableName)
              .Append("(")
              .Append(strColumn)
              .Append(")")
              .Append(" SELECT ")
              .Append(strColumn)
              .Append(" FROM ")
              .Append(strTableName);
            // It is switched off again because SQL Server allows IDENTITY_INSERT on for only one
            // table per session at a time.
            sb.AppendLine(" if(@IsIdentity_" + strTableName + "=1) SET IDENTITY_INSERT " + targetDB + ".dbo." + strTableName + " Off; ");
            // The declare, insert and reset steps go to the server as one batch, so the variable
            // stays in scope for both IF checks.
            DataAccess.OldDBSession.executeNonQuery(sb.ToString());
        }
        #endregion
    }
}
