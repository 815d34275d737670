/*
 * Records point clearings for members, either one member at a time through Create or in bulk
 * through IntegralClear and IntegralClearAllQuery. Create adds an integral detail through the
 * member service, writes the reduced balance with a direct UPDATE, and then saves the clearing
 * record. Both bulk entry points select members with Uid 0 and member state 1636 and pass them to
 * ClearIntegral. ClearIntegral takes a row in RE_TaskLock as a lock, and ExecIntegralClear then
 * queues one background job per page of 1000 members. Each job runs one generated SQL batch that
 * computes the amount to clear, inserts ME_IntegralClear and detail rows, and rewrites balances;
 * the job that finishes last deletes the lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Interface;
using Ufida.T.AA.DR.Interface;
using Ufida.T.ME.BE;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.Privilege;
using Ufida.T.DR.Base;
using Ufida.T.AA.DR.DTO;
using Ufida.T.ME.DTO;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.QueryExt.Interface;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct;
using Ufida.T.BAP.Base;
using Ufida.T.RE.Interface;
using Newtonsoft.Json;

namespace Ufida.T.ME.BP
{
    public class IntegralClearBP : BusinessEntityBpBase<ME.BE.IntegralClear, ME.DTO.IntegralClearDTO>
    {
        /// <summary>
        /// Key of the RE_TaskLock row that CheckLock, CreateLock, TryCreateLock and DeleteLock all
        /// read or write, so every bulk clearing in this class shares a single lock.
        /// </summary>
        private string lockName = "IntegralClearLock";

        /// <summary>
        /// Single clearing. dto.Member must carry its ID and current BalanceIntegral, because the
        /// saved Idmember and the new balance are both derived from it.
        /// </summary>
        public override void Create(IntegralClearDTO dto)
        {
            ServiceFactory.getService();
            Ufida.T.EAP.Domains.NewDTOPersister persister = new Ufida.T.EAP.Domains.NewDTOPersister();

            IEnumService enumService = ServiceFactory.getService<IEnumService>();
            IMember memberS = ServiceFactory.getService<Ufida.T.AA.DR.Interface.IMember>();
            IUserService userService = ServiceFactory.getService<IUserService>();
            Ufida.T.EAP.Privilege.UserDTO currentUser = userService.GetCurrentUser();
            DateTime nowTime = DateTime.Now;

            dto.Idmember = dto.Member.ID;
            dto.OprateDate = nowTime;

            MemberIntegralDetailsDTO detailDTO = new MemberIntegralDetailsDTO();
            detailDTO.Member = dto.Member;
            detailDTO.Integral = dto.ClearIntegral;
            detailDTO.Maker = Ufida.T.BAP.Base.BusinessContext.Current.UserInfo.PersonName;
            detailDTO.MakerId = Ufida.T.BAP.Base.BusinessContext.Current.UserInfo.UserID;
            detailDTO.IntegralChangeReason = dto.ClearReason;
            detailDTO.CreateDate = dto.ClearDate;
            detailDTO.IdmarketingOrgan = currentUser.IdMarketingOrgan;
            detailDTO.MarketingOrgan = currentUser.MarketingOrganDTO;
            // Item "1641" is the same integraltype code that the bulk SQL writes into
            // AA_DR_MemberIntegralDetails for clearing rows.
            detailDTO.IntegralType = enumService.getEnumItem("1641");
            memberS.AddMemberIntegralDetail(detailDTO);

            dto.Member.ChangedProperty.Clear();
            // The balance is reduced in memory, for example 500 minus a ClearIntegral of 120 gives
            // 380, and PersistMemberIntegralClear writes that value.
            dto.Member.BalanceIntegral = dto.Member.BalanceIntegral - dto.ClearIntegral;

            // This runs after the detail row has been added and before base.Create; if the UPDATE
            // throws, the exception is logged and rethrown, so base.Create is not reached.
            PersistMemberIntegralClear(dto.Member);

            base.Create(dto);
        }

        /// <summary>
        /// Overwrites balanceintegral in aa_dr_member_integral for the member's ID with the value
        /// already computed by the caller; it does not subtract anything itself.
        /// </summary>
        private void PersistMemberIntegralClear(MemberDTO dto)
        {
            string sql = string.Format("UPDATE aa_dr_member_integral SET balanceintegral={0} where idmember={1}"
                , dto.BalanceIntegral
                , dto.ID);

            DBSession dbSession = DBSessionFactory.getDBSession();
            try
            {
                dbSession.execute(sql);
            }
            catch (Exception ex)
            {
                LogContext.MemberLog.Error(string.Format("积分清除错误，参数dto：{0}，错误信息：{1}"
                    , JsonConvert.SerializeObject(dto)
                    , ex));
                throw;
            }
            
        }

        /// <summary>
        /// The new form's defaults come from the logged-in user: the operation date is the login
        /// date, and the handling person is the current user.
        /// </summary>
        public override IntegralClearDTO GetInstance(object args)
        {
            return new IntegralClearDTO()
            {
                OprateDate = Ufida.T.BAP.Base.BusinessContext.Current.UserInfo.LoginDate,
                IdHandPerson = Ufida.T.BAP.Base.BusinessContext.Current.UserInfo.UserID,
                HandPerson = Ufida.T.BAP.Base.BusinessContext.Current.UserInfo.PersonName,
            };
        }

        #region 手动积分清除
        /// <summary>
        /// An empty ids array is rejected here. Members that do not have Uid 0 and state 1636 are
        /// dropped silently. If none remain and no lock is held, ExecIntegralClear raises its
        /// empty-member error.
        /// </summary>
        public void IntegralClear(string[] ids, ME.DTO.IntegralClearDTO dto)
        {
            if (ids.Length == 0)
            {
                throw new BusinessException("RE_DST_001", "请选择清理积分的会员");
            }

            // GetMemberDTOList receives the IDs as one comma-joined string.
            IList<MemberDTO> memberDTOList = Be.GetMemberDTOList(string.Join(",", ids)).
                Where(a=>a.Uid==0&&a.MemberState.Id.ToString()=="1636").ToList();

            ClearIntegral(memberDTOList,dto);

        }
        #endregion

        #region 全部积分清除
        /// <summary>
        /// Clears every member matched by the current search plan of the member integral list. The
        /// plan's WHERE text, the member authority filter and the fixed Uid and state conditions
        /// are joined with spaces.
        /// </summary>
        public void IntegralClearAllQuery(ME.DTO.IntegralClearDTO dto, SearchStyle searchStyle)
        {
            ISearchService searchService = ServiceFactory.getService<ISearchService>();
            IMember memberService = ServiceFactory.getService<Ufida.T.AA.DR.Interface.IMember>();

            string memberDTOAuthority = CommonFunctionHelper.GetMemberDTOAuth();

            string sqlWhere = searchService.GetCurrentSearchPlanSQLWhere("AADR_MemberIntegralList", searchStyle)
                + " " + memberDTOAuthority + " " + "AND MemberDTO.Uid=0 AND MemberDTO.MemberState="
                + 1636 + " ";

            // FindListNoAuth loads only the listed columns; ExecIntegralClear reads only ID, and
            // the SQL reloads balances from the database.
            IList<MemberDTO> memberDTOList = memberService.FindListNoAuth("ID,OpenIntegral,CardPrintDate,MemberState,BalanceIntegral,ts,uid", sqlWhere).Cast<MemberDTO>().ToList();

            ClearIntegral(memberDTOList,dto);
        }
        #endregion

        #region 积分清除
        /// <summary>
        /// Runs a clearing under the RE_TaskLock row named by lockName. If another run holds the
        /// lock, it returns silently and clears nothing, without raising an error. The lock row is
        /// deleted if execution throws, or by the last background batch once it finishes.
        /// </summary>
        private void ClearIntegral(IList<MemberDTO> memberDTOList, ME.DTO.IntegralClearDTO dto)
        {
            // CheckLock only reads. TryCreateLock inserts only if no lock newer than one hour
            // exists, so a lock row older than an hour no longer blocks a run.
            if (CheckLock() || !TryCreateLock())
            {//存在正在执行的积分清除任务
                return;
            }
            // queued becomes true only after every page job has been handed to
            // ServiceFactory.Async. From then on the jobs own the lock, so the finally block must
            // not delete it.
            bool queued = false;
            try
            {
                ExecIntegralClear(memberDTOList, dto);
                queued = true;
            }
            catch (Exception ex)
            {
                LogContext.MemberLog.Error(string.Format("积分清除错误，参数：memberIds:{0},IntegralClearDTO:{1},异常信息：{2}"
                    , string.Join(",", memberDTOList.Select(a => a.ID))
                    , JsonConvert.SerializeObject(dto)
                    , ex));
                throw;
            }
            finally
            {
                if (!queued)
                {
                    DeleteLock();
                }
            }
        }

        /// <summary>
        /// Validates the input and splits the members into pages; it does not wait for the page
        /// jobs, so the clearing completes after this method has returned.
        /// </summary>
        private void ExecIntegralClear(IList<MemberDTO> memberDTOList, ME.DTO.IntegralClearDTO dto)
        {
            //积分清除最早日期至清理积分日期前一天积分和
            if (memberDTOList == null || memberDTOList.Count == 0)
            {
                throw new BusinessException("RE_DST_001", "需要清理积分的会员为空");
            }

            // A ClearDate of DateTime.MinValue counts as not filled in.
            if (dto==null||dto.ClearDate == DateTime.MinValue)
            {
                throw new BusinessException("RE_DST_001", "积分清除截止日期为空");
            }

            IUserService userService = ServiceFactory.getService<IUserService>();
            Ufida.T.EAP.Privilege.UserDTO currentUser = userService.GetCurrentUser();

            int pageSize = 1000;//每次更新1000条会员数据
            int memberCount = memberDTOList.Count;
            // Number of pages, rounded up. For example, 2500 members gives 2500 % 1000 = 500, so 2
            // + 1 = 3 pages, and the last page holds 500 members.
            int pageIndex = memberCount % pageSize == 0 ? memberCount / pageSize : memberCount / pageSize + 1;
            // Counter shared by all page jobs through their closures. Each job decrements it once,
            // and the job that brings it to zero releases the lock.
            int remaining = pageIndex;
            //异步执行，先插入积分清除临时表，然后关联批量更新
            for (int i = 0; i < pageIndex; i++)
            {
                // The page list and table name are locals declared inside the loop body, so each
                // queued closure captures its own page rather than the loop variable i.
                List<string> pageMemberIds = memberDTOList.Skip(i * pageSize).Take(pageSize).Select(a=>a.ID.ToString()).ToList();

                // The user ID and page index make each page's temp table name distinct, for
                // example memberIntegralClear_temp_7_0 and memberIntegralClear_temp_7_1.
                string tempTableName = $"memberIntegralClear_temp_{currentUser.ID}_{i}";
                ServiceFactory.Async(() =>
                {
                    // Each job opens a ContextManager for the account number read from
                    // BusinessContext.Current before it gets its own DB session.
                    using (new ContextManager(int.Parse(Ufida.T.BAP.Base.BusinessContext.Current.UserInfo.AccountNum), false, true))
                    {
                        try
                        {
                            DBSession dbSession = DBSessionFactory.getDBSession();
                            // dto and currentUser are shared by all jobs; each job differs only in
                            // its member IDs and table name.
                            string sql = GetInsertDataToIntegralClearTempSql(pageMemberIds, dto, tempTableName, currentUser);
                            dbSession.execute(sql);
                        }
                        catch (Exception ex)
                        {
                            LogContext.MemberLog.Error(string.Format("积分清除错误，参数：memberIds:{0},IntegralClearDTO:{1},tempTableName:{2};异常信息：{3}"
                                , string.Join(",", pageMemberIds)
                                , JsonConvert.SerializeObject(dto)
                                , tempTableName
                                , ex));
                            throw;
                        }
                        finally
                        {
                            // The decrement runs even when the batch fails. With 3 pages the
                            // counter goes 3→2→1→0, and whichever job finishes last deletes the
                            // lock, whether or not the other jobs succeeded.
                            if (Interlocked.Decrement(ref remaining) == 0)
                            {
                                DeleteLock();
                            }
                        }
                    }
                });
            }
        }

        /// <summary>
        /// 获取插入积分清除临时数据SQL
        /// </summary>
        private string GetInsertDataToIntegralClearTempSql(List<string> memberIds, ME.DTO.IntegralClearDTO dto, string tempTableName, Ufida.T.EAP.Privilege.UserDTO currentUser)
        {
            // ExecIntegralClear always passes a non-empty page and a non-null dto, so it never
            // receives this empty string.
            if (memberIds.Count == 0 || dto == null)
            {
                return "";
            }
            /*
             *clearTable=会员id、开卡积分+积分清除截止日期之前积分和
             *convertTable=会员id、积分清除截止日期至登录日期之间已使用积分
             *排除积分清除截止日期之后已有积分清除记录的会员
             *插入临时会员积分清除表
             */
            string memberIdList = string.Join(",", memberIds);
            // Single quotes are doubled because these values are placed inside SQL string
            // literals; a null value interpolates as an empty string.
            string updatedBy = currentUser.Name?.Replace("'", "''");
            string maker = currentUser.Code?.Replace("'", "''");
            string clearReason = dto.ClearReason?.Replace("'", "''");
            // Per member, clearTable holds OpenIntegral plus the signed sum of details up to
            // @limitDateTime, and convertTable holds the clearing, exchange and conversion amounts
            // between @limitDateTime and the login date. realclearintegral is clear minus convert
            // when convert is positive and smaller, 0 when convert is as large or larger, and the
            // full clear amount when convert is zero or NULL. For example, clear 300 and convert
            // 120 give 180, and a signed-sum balance of 500 becomes 320. Members with a clearing
            // dated after @limitDateTime are skipped, and so are rows whose realclearintegral is
            // 0.
            string sql =
                $@" --删除临时表
                                    IF (OBJECT_ID('tempdb..#{tempTableName}') IS NOT NULL)
                                    BEGIN
                                        DROP TABLE #{tempTableName} 
                                    END;
                                    DECLARE @limitDateTime DATETIME = {TPDateTime.ToSQL(dto.ClearDate, TPDateTime.ToSQLStyle.yyyyMMdd)};
                                    DECLARE @clearDateTime DATETIME={TPDateTime.ToSQL(BusinessContext.Current.UserInfo.LoginDate)};
                                    DECLARE @updatedBy NVARCHAR(50)='{updatedBy}';
                                    DECLARE @maker NVARCHAR(50)='{maker}';
                                    DECLARE @makerid INT={currentUser.ID};
                                    DECLARE @idmarketingOrgan INT={currentUser.IdMarketingOrgan};
                                    DECLARE @integralChangeReason NVARCHAR(50)='{clearReason}';
                                    --积分清除
                                    SELECT idmember,clearintegral,
                                    convertintegral,realclearintegral,
                                    balanceintegral-realclearintegral AS balanceintegral 
                                    INTO #{tempTableName}
                                    FROM(
                                    SELECT clearTable.idmember,balanceTable.balanceintegral,
                                    clearTable.clearintegral,
                                    convertTable.convertintegral,
                                    CASE WHEN convertTable.convertintegral>0 THEN
	                                    CASE WHEN clearTable.clearintegral>convertTable.convertintegral THEN 
		                                    clearTable.clearintegral-convertTable.convertintegral
	                                    ELSE 0
	                                    END
                                    ELSE clearTable.clearintegral
                                    END AS realclearintegral
                                    FROM
                                    (
                                        SELECT m.id idmember,
                                               (ISNULL(b.totalintegral, 0) + ISNULL(m.OpenIntegral, 0)) clearintegral
                                        FROM
                                        (
                                            SELECT idmember,
                                                   SUM(   CASE integraltype
                                                              WHEN 1639 THEN --零售积分
                                                                  integral
                                                              WHEN 1640 THEN --积分调整
                                                                  integral
                                                              WHEN 1641 THEN --积分清除
                                                                  -integral
                                                              WHEN 1642 THEN --积分兑换
                                                                  -integral
                                                              WHEN 1692 THEN --积分抵现
                                                                  -integral
                                                              WHEN 2118 THEN --积分转储值
                                                                  -integral
                                                              WHEN 2119 THEN --销售积分
                                                                  integral
                                                              WHEN 2120 THEN --储值积分
                                                                  integral
                                                              WHEN 56764 THEN --项目储值积分
                                                                  integral  
                                                              WHEN 51152 THEN -- 线上积分
															      integral
                                                          END
                                                      ) totalintegral
                                            FROM AA_DR_MemberIntegralDetails
                                            WHERE createdate <= @limitDateTime
                                            GROUP BY idmember
                                        ) b
                                            RIGHT JOIN AA_DR_Member m
                                                ON b.idmember = m.id
                                            WHERE m.id in ({memberIdList})
                                    ) clearTable
                                    LEFT JOIN
                                    (
                                        SELECT m.id idmember,
                                               convertintegral
                                        FROM
                                        (
                                            SELECT idmember,
                                                   SUM(   CASE integraltype
                          
                                                              WHEN 1641 THEN --积分清除
                                                                  integral
                                                              WHEN 1642 THEN --积分兑换
                                                                  integral
                                                              WHEN 1692 THEN --积分抵现
                                                                  integral
                                                              WHEN 2118 THEN --积分转储值
                                                                  integral
                                                          END
                                                      ) convertintegral
                                            FROM AA_DR_MemberIntegralDetails
                                            WHERE createdate BETWEEN @limitDateTime AND @clearDateTime
                                            GROUP BY idmember
                                        ) b
                                            RIGHT JOIN AA_DR_Member m
                                                ON b.idmember = m.id
                                            WHERE m.id in ({memberIdList})
                                    ) convertTable
                                    ON convertTable.idmember = clearTable.idmember
                                    LEFT JOIN (select mb.idmember,isnull(mb.balanceintegral,0)+isnull(m.openintegral,0) as balanceintegral from (
	                                               SELECT idmember,
                                                   SUM(   CASE integraltype
                                                              WHEN 1639 THEN --零售积分
                                                                  integral
                                                              WHEN 1640 THEN --积分调整
                                                                  integral
                                                              WHEN 1641 THEN --积分清除
                                                                  -integral
                                                              WHEN 1642 THEN --积分兑换
                                                                  -integral
                                                              WHEN 1692 THEN --积分抵现
                                                                  -integral
                                                              WHEN 2118 THEN --积分转储值
                                                                  -integral
                                                              WHEN 2119 THEN --销售积分
                                                                  integral
                                                              WHEN 2120 THEN --储值积分
                                                                  integral
                                                              WHEN 56764 THEN --项目储值积分
                                                                  integral  
															  WHEN 51152 THEN -- 线上积分
															      integral
                                                          END
                                                      ) balanceintegral
                                            FROM AA_DR_MemberIntegralDetails
                                            WHERE idmember in ({memberIdList})
                                            GROUP BY idmember) mb
											right join aa_dr_member m on mb.idmember=m.id where m.id in ({memberIdList})) balanceTable
	                            ON balanceTable.idmember=clearTable.idmember
                                    WHERE NOT EXISTS (SELECT 1 FROM ME_IntegralClear WHERE ClearDate>@limitDateTime AND ME_IntegralClear.idmember=clearTable.idmember)) a where a.realclearintegral!=0;
                                    --插入积分清除表
                                    INSERT INTO dbo.ME_IntegralClear
                                    (clearreason,integralbalancecleardate,clearintegral,useintegralcurdate,handperson,updatedBy,idmember,idhandperson,opratedate,cleardate)
                                    SELECT @integralChangeReason,clearintegral,realclearintegral,convertintegral,@maker,@updatedBy,idmember,@makerid,GETDATE(),@limitDateTime FROM #{tempTableName};
                                    --插入积分明细
                                    INSERT INTO dbo.AA_DR_MemberIntegralDetails
                                    (integral,updatedBy,makerid,maker,integralChangeReason,idmember,integraltype,createdate,idmarketingOrgan,uid,integralstate,sysGuid)
                                    SELECT realclearintegral,@updatedBy,@makerid,@maker,@integralChangeReason,idmember,1641,GETDATE(),@idmarketingOrgan,0,189,NEWID() FROM #{tempTableName};
                                    --更新会员积分余额
                                    UPDATE dbo.AA_DR_Member_Integral 
                                    SET balanceintegral=temp.balanceintegral 
                                    FROM dbo.AA_DR_Member_Integral mIntegral 
                                    RIGHT JOIN #{tempTableName} temp ON temp.idmember = mIntegral.idmember;
                                    --删除临时表
                                    IF (OBJECT_ID('tempdb..#{tempTableName}') IS NOT NULL)
                                    BEGIN
                                        DROP TABLE #{tempTableName} 
                                    END;";
            // The batch writes one ME_IntegralClear row and one clearing detail row per member
            // left in the temp table, overwrites AA_DR_Member_Integral balances by joining on
            // idmember, and drops the temp table at both its start and its end.
            return sql;
        }

        /// <summary>
        /// True when a lock row for lockName has a value later than one hour ago; older rows are
        /// treated as stale and ignored.
        /// </summary>
        private bool CheckLock()
        {
            string sql = "SELECT Count(1) FROM RE_TaskLock with(nolock) WHERE lockKey='" + lockName + "' AND value>" +
                             TPDateTime.ToSQL(DateTime.Now.AddHours(-1),TPDateTime.ToSQLStyle.yyyyMMddhhmmss) + ";";
            return Convert.ToInt32(DBSessionFactory.getDBSession().findValue(sql)) > 0;
        }

        /// <summary>
        /// Inserts a lock row with no existence check; value and createdtime are both the current
        /// time in yyyy-MM-dd HH:mm:ss format.
        /// </summary>
        private void CreateLock()
        {

            string sql = "INSERT INTO RE_TaskLock(lockKey,value,createdtime) VALUES ('" + lockName + "','" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "','" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "' );";
            DBSessionFactory.getDBSession().executeNonQuery(sql);
        }

        /// <summary>
        /// Check and insert happen in a single INSERT … SELECT … WHERE NOT EXISTS statement. It
        /// returns true only when a row was actually inserted, and false when a lock newer than one
        /// hour already exists.
        /// </summary>
        private bool TryCreateLock()
        {
            string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            string sql = "INSERT INTO RE_TaskLock(lockKey,value,createdtime) SELECT '" + lockName + "','" + now + "','" + now + "' WHERE NOT EXISTS (SELECT 1 FROM RE_TaskLock WHERE lockKey='" + lockName + "' AND value>" +
                             TPDateTime.ToSQL(DateTime.Now.AddHours(-1),TPDateTime.ToSQLStyle.yyyyMMddhhmmss) + ");";
            return DBSessionFactory.getDBSession().executeNonQuery(sql) > 0;
        }

        /// <summary>
        /// Deletes every row with this key, stale rows included, so after a release the next run
        /// starts with no lock row present.
        /// </summary>
        private void DeleteLock()
        {
            string sql = "DELETE FROM RE_TaskLock WHERE lockKey='" + lockName + "';";
            DBSessionFactory.getDBSession().executeNonQuery(sql);
        }
        #endregion
    }
}
