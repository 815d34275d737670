/*
 * Builds, without running it, the SQL script that moves member, member-activity and store rows
 * from a source account database into a target one during carry-forward. CarryForward walks the
 * table list, asks GetTableColumns and IsIdentity about each target table, and emits a DELETE on
 * the target followed by an INSERT…SELECT from the source. The private GetWhereSql writes both
 * filters and prefixes columns with the instance of whichever DBInfo it is given, so one switch
 * serves both the delete side and the select side. The public GetWhereSql supplies default member
 * filters built from the source instance.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.SM.PeriodSetting.DTO;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.BAP.BusinessApplication.CarryForward;
using System.Data;
namespace Ufida.T.UA.AA.DR.SM.CarryForward
{
    public class AADRCarryForwardUtil
    {
        /// <summary>
        /// 获取结转的sql
        /// </summary>
        /// <param name="srcAccoutDBInfo"></param>
        /// <param name="targerAccountDBInfo"></param>
        /// <returns></returns>
        public static string CarryForward(string idsql,string memberWhereSql,string[] tableNames, DBInfo srcAccoutDBInfo, PeriodDTO carryingPeriodDTO, DBInfo targerAccountDBInfo, PeriodDTO comingPeriodDTO)
        {


            // For tables A then B the script reads: DELETE on A; identity on if needed; INSERT
            // INTO A(cols) SELECT cols FROM the source A; identity off; a lone ';'; then the same
            // for B. An empty table list yields an empty string. Both filters are built from
            // comingPeriodDTO.
            string srcdbInstance = srcAccoutDBInfo.DbInstance;
            string targetdbInstance = targerAccountDBInfo.DbInstance;
            StringBuilder sqlBuilder = new StringBuilder();

            // Each table first loses the target rows its filter matches, so the copied rows take
            // their place instead of adding to them.
            foreach (string tableName in tableNames)
            {
                // Columns are read from the target account so the INSERT and SELECT lists match
                // the target. If the lookup fails, the error is passed on to the caller.
                var tableCloms = GetTableColumns(tableName, targerAccountDBInfo.DataSource);
                // The copied column list keeps identity columns, so IDENTITY_INSERT must be on to
                // write their source values. SQL Server allows it on only one table per session at
                // a time, which is why it is turned off after each insert.
                var isIdentity = IsIdentity(tableName, targerAccountDBInfo.DataSource);
                //生成删除sql
                sqlBuilder.Append("DELETE FROM " + targetdbInstance + ".dbo." + tableName + " WHERE " + GetWhereSql(idsql, memberWhereSql, targerAccountDBInfo, tableName, comingPeriodDTO, true) + ";\r\n");

                if (isIdentity)
                    sqlBuilder.Append(" SET IDENTITY_INSERT [" + tableName + "] ON;"); //打开id
                //生成插入sql
                sqlBuilder.Append("INSERT INTO " + targetdbInstance + ".dbo." + tableName).Append("(").Append(tableCloms).Append(")")
                    .Append(" SELECT ").Append(tableCloms).Append(" FROM ").Append(srcdbInstance + ".dbo." + tableName + " where " + GetWhereSql(idsql, memberWhereSql, srcAccoutDBInfo, tableName, comingPeriodDTO)).Append(";");
                if (isIdentity)
                    sqlBuilder.Append(" SET IDENTITY_INSERT [" + tableName + "] OFF;");
                sqlBuilder.Append("\r\n ;\r\n");
            }
        
            return sqlBuilder.ToString();
        }

        /// <summary>
        /// 获取结转的the wheresql
        /// </summary>
        /// <param name="srcAccoutDBInfo"></param>
        /// <param name="tableName"></param>
        /// <param name="comingPeriodDTO"></param>
        /// <returns></returns>
        public static string GetWhereSql(DBInfo srcAccoutDBInfo, string tableName, PeriodDTO comingPeriodDTO)
        {
            // The defaults use the source instance S. idsql keeps AA_DR_MemberNew rows whose
            // memberstate is not '1635'. memberWhereSql reads idmember in (select id from S.dbo.
            // AA_DR_MemberNew where memberstate<>'1635'), which limits a table to those members.
            // isDeleteSql stays false, so the result is the select-side filter.
            string srcdbInstance = srcAccoutDBInfo.DbInstance;
            string idsql = srcdbInstance + ".dbo.AA_DR_MemberNew.memberstate<>'1635'";
            string memberWhereSql = @"idmember in (select id from " + srcdbInstance + @".dbo. AA_DR_MemberNew where memberstate<>'1635') ";
            return GetWhereSql(idsql,memberWhereSql, srcAccoutDBInfo, tableName, comingPeriodDTO);
        }

        /// <summary>
        /// 获取结转的the wheresql
        /// </summary>
        /// <param name="srcAccoutDBInfo"></param>
        /// <param name="tableName"></param>
        /// <param name="comingPeriodDTO"></param>
        /// <returns></returns>
        private static string GetWhereSql(string idsql,string memberWhereSql, DBInfo srcAccoutDBInfo, string tableName, PeriodDTO comingPeriodDTO, bool isDeleteSql= false)
        {
            //获取日期格式
            string begindate = comingPeriodDTO.BeginDate.ToSQL();
             // Passing the target's DBInfo gives the DELETE filter, and passing the source's gives
             // the SELECT filter. The date cases keep rows on or after the coming period's begin
             // date, in the form ToSQL renders it.
             string srcdbInstance = srcAccoutDBInfo.DbInstance;
            switch (tableName)
            {
                case "AA_DR_MemberNew":
                    // The delete side turns idmember into id so the member table is matched on its
                    // own id, e.g. T.dbo.AA_DR_MemberNew.id in (select id from S.dbo.
                    // AA_DR_MemberNew where …). The select side uses idsql with no prefix.
                    if (isDeleteSql)
                        return  srcdbInstance + @".dbo." + tableName + "." + memberWhereSql.Replace("idmember","id");
                    return idsql;
                case "AA_DR_Member_Storage":
                case "AA_DR_Member_Integral":
                case "AA_DR_Member_Consum"://会员档案相关
                    return srcdbInstance + @".dbo." + tableName+"."+ memberWhereSql;
                // Keeps details created on or after the begin date. It also keeps older details
                // whose vouchercode matches an ME_IntegralForGift code in the ineffective voucher
                // state, or in the effective state with outstockstate '305'. Both kinds must also
                // pass the member filter.
                case "AA_DR_MemberIntegralDetails":
                    return "( (" +srcdbInstance + ".dbo.AA_DR_MemberIntegralDetails.createdate>=" + begindate + ")   " +
                            "or" +
                            "(" +srcdbInstance + ".dbo.AA_DR_MemberIntegralDetails.createdate<" +begindate+
                            "     and exists (select id from " +srcdbInstance+ ".dbo.ME_IntegralForGift as gift where gift.code= " +srcdbInstance+ ".dbo.AA_DR_MemberIntegralDetails.vouchercode AND ( gift.VoucherState='" + CarryForwardUtil.GetUnEffictiveVoucherState().Id + "' OR (gift.VoucherState='"+CarryForwardUtil.GetEffictiveVoucherState().Id+"' AND gift.outstockstate='305')))  " +
                            ")" +
                            ")" +//会员交易输入的单据小票未使用完的
                        " and " +srcdbInstance+ ".dbo.AA_DR_MemberIntegralDetails."+ memberWhereSql;//会员积分卡明细
                case "AA_DR_MemberStorageDetails":
                    return srcdbInstance + ".dbo.AA_DR_MemberStorageDetails.createdate>=" + begindate + " and "+ srcdbInstance + ".dbo.AA_DR_MemberStorageDetails."+ memberWhereSql;//会员储值卡明细
                case "AA_DR_MemberRetail":
                    return srcdbInstance + ".dbo.AA_DR_MemberRetail.voucherdate>=" + begindate + " and " + srcdbInstance + ".dbo.AA_DR_MemberRetail." + memberWhereSql;
                // Lines follow their header: the subquery picks AA_DR_MemberRetail ids by
                // voucherdate and by the header's idmember, which the unprefixed memberWhereSql
                // refers to inside it.
                case "AA_DR_MemberRetail_b":
                    return srcdbInstance + ".dbo.AA_DR_MemberRetail_b.idMemberRetailDTO in (select id from " + srcdbInstance + ".dbo.AA_DR_MemberRetail where voucherdate>=" + begindate + " and  " + memberWhereSql + ")";//会员交易录入
                case "AA_DR_MemberChangeCard":
                    return srcdbInstance + ".dbo.AA_DR_MemberChangeCard." + memberWhereSql;//会员卡更换
                case "AA_DR_MemberUpgradeRecord":
                    return srcdbInstance + ".dbo.AA_DR_MemberUpgradeRecord." + memberWhereSql;//会员升级换卡记录
                case "ME_IntegralAdjust":
                    return srcdbInstance + ".dbo.ME_IntegralAdjust.adjustdate>=" + begindate + " and " + srcdbInstance + ".dbo.ME_IntegralAdjust." + memberWhereSql;//积分调整
                case "ME_IntegralClear":
                    return srcdbInstance + ".dbo.ME_IntegralClear.cleardate>=" + begindate + " and " + srcdbInstance + ".dbo.ME_IntegralClear." + memberWhereSql;//会员积分清零
                // Only the date applies here; no member filter is added.
                case "AA_DR_Member_Snap":
                    return srcdbInstance + ".dbo.AA_DR_Member_Snap.createdTime>=" + begindate;
                case "AA_DR_Store":
                    return String.Format("{0}.dbo.AA_DR_Store.storetype in ('{1}','{2}') ",srcdbInstance, Ufida.T.AA.DR.DTO.StoreType.Store, Ufida.T.AA.DR.DTO.StoreType.SpecialCounter);

                // An unlisted table matches every row, so its whole target table is deleted and
                // the whole source table is copied.
                default: return "1=1";
            }
        }

        /// <summary>
        /// 根据表名和账套反查询函数  种临时表的名字
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="dsName"></param>
        /// <returns></returns>
        public static string GetTableColumns(string tableName, string dsName)
        {
            // Lists the columns of the user table (type 'u') with that name as e.g.
            // [id],[code],[name], leaving out xtype 189 and any column named ts in any letter
            // case. The same list feeds both INSERT and SELECT, so the source table must have
            // every listed column. An unknown name gives an empty string.
            DBSession dbSession = DBSessionFactory.getUserCtrlTranSession(dsName);
            List<string> cols = new List<string>();
            //获取表的结构
            try
            {
                string sql = @"
                select name from syscolumns where id in
                (
	                select id from sysobjects where type='u' and name='" + tableName.Trim().Replace("'", "''") + @"'
                )
                and xtype <> 189";
                dbSession.beginTransaction();
                UFTable tbl = dbSession.findTable(sql);
                dbSession.commit();

                foreach (System.Data.DataRow dr in tbl.DataTable.Rows)
                {
                    if(dr["name"].ToString().ToLower()!="ts")
                        cols.Add("[" + dr["name"].ToString() + "]");
                }
            }
            catch
            {
                dbSession.rollback();
                throw;
            }
            finally { dbSession.close(); }
            return string.Join(",", cols.ToArray());
        }

        //获取是不是自增列
        public static bool IsIdentity(string tableName, string dsName)
        {
            // Any column with the IsIdentity property makes the result true. object_id resolves
            // the name in the database that dsName's session uses. A null name becomes an empty
            // string, for which object_id yields NULL, so no row matches and the result is false.
            DBSession dbSession = DBSessionFactory.getUserCtrlTranSession(dsName);
            string sql = "select   * from   syscolumns   where   id=object_id(N'" + (tableName ?? string.Empty).Replace("'", "''") + "')  and   COLUMNPROPERTY(id,name,'IsIdentity')=1";
            bool isAutoInrement = false;
            //获取表的结构
            try
            {
                dbSession.beginTransaction();
                DataTable dataTable = dbSession.findDataTable(sql);
                dbSession.commit();
                if (dataTable.Rows.Count > 0)
                    isAutoInrement = true;
            }
            catch (Exception e)
            {
                dbSession.rollback();
                // As in GetTableColumns, a failure here is rethrown after rollback instead of
                // being swallowed.
                throw e;
            }
            finally { dbSession.close(); }
            return isAutoInrement;
        }

    }
}
