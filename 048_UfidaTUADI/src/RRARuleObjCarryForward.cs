/*
 * Replaces the contents of the table behind RRARuleObjDTO in the target account database with the
 * rows of the same table in the database this session runs in. GetNonCarryForwardIdsBySelf returns
 * every id in DI_RRARuleObj, and SetNonCarryForwardState does nothing. CarryForward builds a
 * single batch that deletes the target rows, then copies a fixed column list, switching
 * IDENTITY_INSERT on around the copy when id is an identity column.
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
    /// RRA预测组织对象
    /// </summary>
    public class RRARuleObjCarryForward : VoucherCarryForwardTemplate
    {
        /// <summary>
        /// 构造
        /// </summary>
        public RRARuleObjCarryForward()
        {
            // Only the header type is set; CarryForward reads the table name from it.
            voucherDTOType = GetType("DI", "Ufida.T.DI.DTO.RRA.RRARuleObjDTO");
        }

        #region -- 期间结转基础 --

        /// <summary>
        /// 返回本环节的未结转状态的单据ID
        /// </summary>
        /// <returns></returns>
        protected override IList<string> GetNonCarryForwardIdsBySelf()
        {
            // Every row with a non-blank id is returned, because the whole table is carried
            // forward.
            string strSql = "select id from DI_RRARuleObj ";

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
            // This column list is fixed rather than read from DTO metadata, so columns outside
            // these five are not copied. Both tables need all five.
            string strColumn = "[id],[updated],[idEnum],[name],[ruleTypeID]";
            StringBuilder sb = new StringBuilder();
            string strTableName = Ufida.T.BAP.BusinessApplication.CarryForward.MetaData.GetTableName(voucherDTOType);
            // The target account's DataSource is used as the database name in the three-part
            // names.
            string targetDB = (SessionManager.getSession()["CarryForward_TargerAccountDBInfo"] as DBInfo).DataSource;
            // When id is an identity column in this session's database, IDENTITY_INSERT lets the
            // explicit ids be copied unchanged.
            sb.AppendLine(" declare @IsIdentity_" + strTableName + " int; select @IsIdentity_" + strTableName + "= COUNT(*) from sys.columns where object_id = OBJECT_ID('" + strTableName + "') and name='id' and is_identity=1; "
                        + " if(@IsIdentity_" + strTableName + "=1) SET IDENTITY_INSERT " + targetDB + ".dbo." + strTableName + " ON ");
            // The delete runs before the insert, so a repeated run replaces the target rows
            // instead of adding to them.
            sb.AppendLine(" DELETE FROM " + targetDB + ".dbo." + strTableName)
                .Append(" INSERT INTO " + targetDB + ".dbo." + strTableName)
                .Append("(")
                .Append(strColumn)
                .Append(")")
                .Append(" SELECT ")
                .Append(strColumn)
                .Append(" FROM ")
                .Append(strTableName);
            // Turned off afterwards, since only one table per session may have IDENTITY_INSERT on.
            sb.AppendLine(" if(@IsIdentity_" + strTableName + "=1) SET IDENTITY_INSERT " + targetDB + ".dbo." + strTableName + " Off; ");
            // The whole batch is sent as one statement, so the declared variable stays in scope
            // for both IF checks.
            DataAccess.OldDBSession.executeNonQuery(sb.ToString());
        }
        #endregion
    }
}
