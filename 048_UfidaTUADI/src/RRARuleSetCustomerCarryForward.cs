/*
 * Copies every row of the table behind RRARuleSet_CustomerDTO from the database this session runs
 * in into the target account database at period close. GetNonCarryForwardIdsBySelf returns all ids
 * in DI_RRARuleSet_Customer, and SetNonCarryForwardState does nothing. CarryForward sends one SQL
 * batch built from the DTO's metadata: an identity check, then INSERT…SELECT into the target, with
 * IDENTITY_INSERT switched on and off around it when needed.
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
    public class RRARuleSetCustomerCarryForward : VoucherCarryForwardTemplate
    {
        /// <summary>
        /// 构造
        /// </summary>
        public RRARuleSetCustomerCarryForward()
        {
            // Only the header type is set; the table name and column list are both read from it.
            voucherDTOType = GetType("DI", "Ufida.T.DI.DTO.RRA.RRARuleSet_CustomerDTO");
        }

        #region -- 期间结转基础 --

        /// <summary>
        /// 返回本环节的未结转状态的单据ID
        /// </summary>
        /// <returns></returns>
        protected override IList<string> GetNonCarryForwardIdsBySelf()
        {
            // No filter is applied: every row counts as not carried forward, and blank ids are
            // skipped.
            string strSql = "select id from DI_RRARuleSet_Customer ";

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
            // The same column list is used on both sides, so the two databases need matching
            // columns.
            string strColumn = Ufida.T.BAP.BusinessApplication.CarryForward.MetaData.GetDtoPropertyStrings(voucherDTOType);

            StringBuilder sb = new StringBuilder();
            string strTableName = Ufida.T.BAP.BusinessApplication.CarryForward.MetaData.GetTableName(voucherDTOType);
            // The target account's DataSource, taken from the session, serves as the database name
            // below.
            string targetDB = (SessionManager.getSession()["CarryForward_TargerAccountDBInfo"] as DBInfo).DataSource;
            // When id is an identity column in this session's database, IDENTITY_INSERT is
            // switched on so explicit id values can be inserted and stay equal across databases.
            sb.AppendLine(" declare @IsIdentity_" + strTableName + " int; select @IsIdentity_" + strTableName + "= COUNT(*) from sys.columns where object_id = OBJECT_ID('" + strTableName + "') and name='id' and is_identity=1; "
                + " if(@IsIdentity_" + strTableName + "=1) SET IDENTITY_INSERT " + targetDB + ".dbo." + strTableName + " ON ");
            // The target is not cleared first; the rows are added to whatever it already holds.
            sb.AppendLine(" INSERT INTO " + targetDB + ".dbo." + strTableName)
              .Append("(")
              .Append(strColumn)
              .Append(")")
              .Append(" SELECT ")
              .Append(strColumn)
              .Append(" FROM ")
              .Append(strTableName);
            // Switched off again because only one table per session can have IDENTITY_INSERT on.
            sb.AppendLine(" if(@IsIdentity_" + strTableName + "=1) SET IDENTITY_INSERT " + targetDB + ".dbo." + strTableName + " Off; ");
            // Sent as one batch so @IsIdentity_ stays in scope for both checks.
            DataAccess.OldDBSession.executeNonQuery(sb.ToString());
        }
        #endregion
    }
}
