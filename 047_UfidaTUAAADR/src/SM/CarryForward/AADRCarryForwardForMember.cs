/*
 * Carries member data from a source account database into the target database of the next period
 * and recomputes opening balances there. CarryForward works in groups of member IDs:
 * AADRCarryForwardUtil supplies each group's table copy batch, which runs in one transaction on
 * the target. CarryForwardConsume then rebuilds that group's integral, consumption and storage
 * openings from the source detail tables, each update in its own transaction through
 * ExecCarryForwardConsume. CarrForward is a separate single-statement variant that updates
 * AA_DR_Member over a closed SqlConnection supplied by the caller. Every failure is logged to the
 * member log and rethrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using Ufida.T.BAP.BusinessApplication.CarryForward;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.DataStruct;
using Ufida.T.SM.PeriodSetting.DTO;
using Ufida.T.BAP.BusinessApplication.OrgBal;
using Ufida.T.EAP.DataPersist;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.DR.Base;

namespace Ufida.T.UA.AA.DR.SM.CarryForward
{
    public class AADRCarryForwardForMember
    {
        /// <summary>
        /// memberIds must not be null; an empty list does nothing. Each group commits on its own,
        /// so if a later group fails, earlier groups stay carried forward.
        /// </summary>
        public void CarryForward(DBInfo srcAccoutDBInfo, PeriodDTO carryingPeriodDTO, DBInfo targerAccountDBInfo, PeriodDTO comingPeriodDTO, IList<string> memberIds)
        {
            if (memberIds.Count > 0)
            {
                string[] tableNames = new string[]
                {
                    "AA_DR_MemberNew","AA_DR_Member_Storage","AA_DR_Member_Integral","AA_DR_Member_Consum",
                    "ME_IntegralAdjust","ME_IntegralClear",
                    "ME_Recommend_InventoryBuyInfo",
                    "ME_Recommend_InventoryNumberForInventoryClass",
                    "ME_Recommend_LastBuyPrice",
                    "ME_Recommend_OftenBuyInventory",
                    "ME_Recommend_OftenBuyRelationInventory",
                    "AA_DR_Member_Snap"//会员资料快照
                };
                IList<IList<string>> groups = CarryForwardSqlGenerator.GetIdsGroup(memberIds);
                string firstDbname = srcAccoutDBInfo.DbInstance;
                string secondDbname = targerAccountDBInfo.DbInstance;
                {
                    foreach (IList<string> oneGroup in groups)
                    {
                        // The source condition names the fully qualified source
                        // AA_DR_MemberNew.id, while the target condition uses idmember; both end
                        // with the group's condition fragment from CarryForwardSqlGenerator.
                        string srcwhereSql = firstDbname + ".dbo." + "AA_DR_MemberNew.id " + CarryForwardSqlGenerator.InStringFromArray(oneGroup);
                        string destwhereSql = "idmember " + CarryForwardSqlGenerator.InStringFromArray(oneGroup);
                        string batchSql = AADRCarryForwardUtil.CarryForward(srcwhereSql, destwhereSql, tableNames, srcAccoutDBInfo, carryingPeriodDTO, targerAccountDBInfo, comingPeriodDTO);
                        DBSession session = DBSessionFactory.getUserCtrlTranSession(targerAccountDBInfo.DataSource);
                        try
                        {
                            session.beginTransaction();
                            session.Command.CommandTimeout = 24 * 3600;
                            session.executeNonQuery(batchSql);
                            session.commit();
                            // Runs after the copy is committed, in separate sessions. "id " plus
                            // the fragment becomes a condition on the target AA_DR_MemberNew, so
                            // the balances are computed for exactly this group's members.
                            CarryForwardConsume(targerAccountDBInfo.DataSource, srcAccoutDBInfo.DbInstance, targerAccountDBInfo.DbInstance, comingPeriodDTO, "id " + CarryForwardSqlGenerator.InStringFromArray(oneGroup));
                        }
                        catch (Exception ex)
                        {
                            LogContext.MemberLog.Error("期间结转错误；执行的脚本：" + batchSql + "错误消息：" + ex?.ToString());
                            // The batch is logged in full before rolling back, and the exception
                            // is rethrown unchanged so the caller sees the original error.
                            session.rollback();
                            throw;
                        }
                        finally
                        {
                            session.close();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// whereSql must be a condition on an AA_DR_MemberNew column without a table prefix, such
        /// as "id ..." or "memberstate&lt;&gt;'1635'", because it is appended after the qualified
        /// table name. The updates are not idempotent: openintegral, openConsumTimes and
        /// OpenStorage are increased, so running this twice for the same members adds the source
        /// totals twice. Each update commits on its own, so a failure in a later one leaves the
        /// earlier ones applied.
        /// </summary>
        public void CarryForwardConsume(string dataSource, string srcDataBaseName, string targetDataBaseName, PeriodDTO comingPeriodDTO, string whereSql)
        {
            // Example: target "T" and "memberstate<>'1635'" give member.idmember IN (SELECT id
            // FROM T.dbo.AA_DR_MemberNew WHERE T.dbo.AA_DR_MemberNew.memberstate<>'1635').
            whereSql = string.Format("member.idmember IN (SELECT id FROM {0}.dbo.AA_DR_MemberNew WHERE {0}.dbo.AA_DR_MemberNew.{1})", targetDataBaseName, whereSql);

            //【积分结转】
            string sqlIntegral = "update " + targetDataBaseName + ".dbo.AA_DR_Member_Integral\r\n" +
                            "                    Set openintegral= isnull(openintegral,0) + isnull((SELECT SUM(integral) from " + srcDataBaseName + ".dbo.AA_DR_MemberIntegralDetails where idmember=member.idmember and createdate<@CarrForwardDate  and IntegralType in ('1639','2119','1640','2120','56764') ),0)\r\n" +
                            "                                                             - isnull((SELECT SUM(integral) from " + srcDataBaseName + ".dbo.AA_DR_MemberIntegralDetails where idmember=member.idmember and createdate<@CarrForwardDate  and IntegralType in ('1641','1642','1692','2118') ),0)\r\n" +
                            "                    from " + targetDataBaseName + ".dbo.AA_DR_Member_Integral as member\r\n" +
                            "                    where " + whereSql;
            // Integral: openintegral grows by the sum of source integral details dated before the
            // new period's begin date whose type is in the first code list, minus the sum of those
            // in the second list. With openintegral 100, a first-list sum of 50 and a second-list
            // sum of 20, the result is 130; a missing sum counts as 0.
            ExecCarryForwardConsume(dataSource, sqlIntegral, comingPeriodDTO);

            //【消费结转】
            string sqlConsume = "update " + targetDataBaseName + ".dbo.AA_DR_Member_Consum\r\n" +
                                "                    Set openamount = (SELECT TotalAmount FROM " + srcDataBaseName + ".dbo.AA_DR_Member_Consum WHERE idmember = member.idmember), \r\n" +
                                "                        openConsumTimes = isnull(openConsumTimes,0) + isnull((select COUNT(1) from " + srcDataBaseName + ".dbo.AA_DR_MemberRetail where idmember=member.idmember and (idbusitype='34' or idbusitype='65') and voucherdate<@CarrForwardDate),0)\r\n" +
                                "                    from " + targetDataBaseName + ".dbo.AA_DR_Member_Consum as member\r\n" +
                                "                    where " + whereSql;
            // Consumption: openamount is replaced by the source TotalAmount, becoming NULL if the
            // source has no Consum row for the member. openConsumTimes grows by the count of
            // source retail rows with business type 34 or 65 dated before the begin date.
            ExecCarryForwardConsume(dataSource, sqlConsume, comingPeriodDTO);


            //【储值结转】
            string sqlMemberstorage = "update " + targetDataBaseName + ".dbo.AA_DR_Member_Storage\r\n" +
                                      "                    Set StorageTimes = (select COUNT(1) from " + srcDataBaseName + ".dbo.AA_DR_MemberStorageDetails where idmember=member.idmember and (storagetype='2121') and createdate>=@CarrForwardDate),\r\n" +
                                      "                        OpenStorage = isnull(OpenStorage,0) + isnull((SELECT SUM(storage) from " + srcDataBaseName + ".dbo.AA_DR_MemberStorageDetails where idmember=member.idmember and createdate<@CarrForwardDate  and storagetype in ('2121','2122','2123','2126') ),0)\r\n" +
                                      "                                                            - isnull((SELECT SUM(storage) from " + srcDataBaseName + ".dbo.AA_DR_MemberStorageDetails where idmember=member.idmember and createdate<@CarrForwardDate  and storagetype in ('2124','2125') ),0), \r\n" +
                                      "                        OpenStorageDiscount = (SELECT balanceStorageDiscount FROM " + srcDataBaseName + ".dbo.AA_DR_Member_Storage WHERE idmember = member.idmember) \r\n" +
                                      "                    from " + targetDataBaseName + ".dbo.AA_DR_Member_Storage as member\r\n" +
                                      "                    where " + whereSql;
            // Storage: StorageTimes becomes the count of source type '2121' details dated on or
            // after the begin date. OpenStorage grows by the first type list's sum minus the
            // second list's sum before that date, and OpenStorageDiscount takes the source
            // balanceStorageDiscount.
            ExecCarryForwardConsume(dataSource, sqlMemberstorage, comingPeriodDTO);

        }

        /// <summary>
        /// Opens a transaction on the given data source, runs the statement with a 24-hour timeout
        /// and commits. On failure it rolls back, logs the statement and rethrows; it always closes
        /// the session.
        /// </summary>
        private void ExecCarryForwardConsume(string dataSource, string sql, PeriodDTO comingPeriodDTO)
        {
            DBSession session = DBSessionFactory.getUserCtrlTranSession(dataSource);
            try
            {
                // @CarrForwardDate is a text placeholder, not a SQL parameter: every occurrence is
                // replaced by the SQL literal that TPDateTime.ToSQL makes from the coming period's
                // BeginDate.
                sql = sql.Replace("@CarrForwardDate", TPDateTime.ToSQL(comingPeriodDTO.BeginDate));
                session.beginTransaction();
                session.Command.CommandTimeout = 24 * 3600;
                session.executeNonQuery(sql);
                session.commit();
            }
            catch (Exception ex)
            {
                session.rollback();
                LogContext.MemberLog.Error("期间结转错误；执行的脚本：" + sql + "错误消息：" + ex?.ToString());
                throw;
            }
            finally
            {
                session.close();
            }
        }


        /// <summary>
        /// Runs one UPDATE on AA_DR_Member through the caller's connection, with no transaction.
        /// The table names aren't qualified, so it affects the database the connection points at.
        /// whereSql is appended after "A.", so it must start with an AA_DR_Member column.
        /// </summary>
        public void CarrForward(SqlConnection conn, DBInfo srcAccoutDBInfo, PeriodDTO carryingPeriodDTO, DBInfo targerAccountDBInfo, PeriodDTO comingPeriodDTO, string whereSql)
        {
            // Opening points are A.balanceintegral - B + C. Every joined total comes from a LEFT
            // JOIN; a missing total counts as zero in the opening columns.
            string sqlMemberInfo = "update AA_DR_Member\r\n"+
                                   "                    Set openintegral= A.balanceintegral - isnull(B.integral,0) + isnull(C.integral,0),\r\n"+
                                   "                    TotalIntegral=B.integral,\r\n"+
                                   "                    openamount=openamount + isnull(D.ConsumeAmount,0),\r\n"+
                                   "                    TotalAmount = E.ConsumeAmount,\r\n"+
                                   "                    openConsumTimes = A.openconsumtimes + isnull(F.consumtimes,0),\r\n"+
                                   "                    TotalConsumTimes = G.consumtimes\r\n"+
                                   "                    FROM AA_DR_Member A\r\n"+
                                   "                    LEFT JOIN  (SELECT SUM(integral) as integral,idmember  \r\n"+
                                   "                    from AA_DR_MemberIntegralDetails \r\n"+
                                   "                    WHERE (IntegralType='@IntegralRetail' OR IntegralType='@IntegralAdjust')\r\n"+
                                   "                    And createdate<@CarrForwardDate  group by idmember) B\r\n"+
                                   "                    ON A.id = B.idmember\r\n"+
                                   "                    LEFT JOIN (SELECT SUM(integral) as integral,idmember  \r\n"+
                                   "                    from AA_DR_MemberIntegralDetails \r\n"+
                                   "                    WHERE (IntegralType='@IntegralClear' OR IntegralType='@IntegralForGift' OR IntegralType='@IntegralSteadCash' OR IntegralType='@IntegralForStorage')\r\n"+
                                   "                    And createdate<@CarrForwardDate  group by idmember) C\r\n"+
                                   "                    ON A.id = C.idmember\r\n"+
                                   "                    LEFT JOIN (SELECT SUM(ConsumeAmount) as ConsumeAmount,idmember \r\n"+
                                   "                    FROM AA_DR_MemberRetail\r\n"+
                                   "                    where VoucherDate<@CarrForwardDate\r\n"+
                                   "                    and idbusitype='@busitype' group by idmember) D\r\n"+
                                   "                    ON A.id=D.idmember\r\n"+
                                   "                    LEFT JOIN (SELECT SUM(ConsumeAmount) as ConsumeAmount,idmember \r\n"+
                                   "                    FROM AA_DR_MemberRetail\r\n"+
                                   "                    where VoucherDate>=@CarrForwardDate \r\n"+
                                   "                    and idbusitype='@busitype' group by idmember) E\r\n"+
                                   "                    ON A.id=E.idmember\r\n"+
                                   "                    LEFT JOIN (SELECT COUNT(*) as consumtimes,idmember\r\n"+
                                   "                    from AA_DR_MemberRetail where idbusitype='@busitype'\r\n"+
                                   "                    AND VoucherDate<@CarrForwardDate group by\r\n"+
                                   "                    idmember) F\r\n"+
                                   "                    ON A.id=F.idmember\r\n"+
                                   "                    LEFT JOIN (SELECT COUNT(*) as consumtimes,idmember\r\n"+
                                   "                    from AA_DR_MemberRetail where idbusitype='@busitype'\r\n"+
                                   "                    AND VoucherDate>=@CarrForwardDate group by\r\n"+
                                   "                    idmember) G\r\n"+
                                   "                    ON A.id=G.idmember\r\n"+
                                   "                    where A."+ whereSql;
            try
            {
                // The connection is opened here and closed in finally, so it must be passed in
                // closed; SqlConnection.Open throws on a connection that is already open.
                conn.Open();

                // This is plain text substitution, in this order, so a new placeholder must not
                // begin with the name of one replaced before it, or that earlier Replace would cut
                // into it. Every integral type and @busitype become fixed codes, and
                // @CarrForwardDate becomes the SQL date literal.
                sqlMemberInfo = sqlMemberInfo
                   .Replace("@IntegralRetail", "1639")
                   .Replace("@IntegralAdjust", "1640")
                   .Replace("@IntegralClear", "1641")
                   .Replace("@IntegralForGift", "1642")
                   .Replace("@IntegralSteadCash", "1692")
                   .Replace("@IntegralForStorage", "2118")
                   .Replace("@CarrForwardDate", TPDateTime.ToSQL(comingPeriodDTO.BeginDate))
                   .Replace("@busitype", "34");

                // With balanceintegral 500, B 300 and C 80, openintegral becomes 280.
                // TotalIntegral, TotalAmount and TotalConsumTimes take B, E and G directly, so a
                // member without matching rows gets NULL there; D and F are added to the current
                // openamount and openconsumtimes.
                SqlCommand command = new SqlCommand(sqlMemberInfo, conn);
                command.CommandTimeout = 24 * 3600;
                command.ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                LogContext.MemberLog.Error("期间结转错误；执行的脚本：" + sqlMemberInfo + "错误消息：" + ex?.ToString());
                throw;
            }
            finally
            {
                conn.Close();
            }

        }

    }
}
