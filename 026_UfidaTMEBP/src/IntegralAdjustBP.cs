/*
 * Adjusts member loyalty points and reads point-change history. The three public adjustment
 * entries each build a list of members and pass it to ExecAdjustIntegral. That method opens a
 * transactional session and updates lock rows for the members through hasLock. It then runs
 * AdjustIntegral, which resolves every member from the database and validates all of them, then
 * writes an adjustment record, a point-detail record and a direct SQL balance update for each one.
 * The lock session is rolled back and closed in a finally block, while Query and QueryPage share
 * BuildersOqlCommon and Table2List to read point details for a set of members.
 */
using System; 
using System.Collections;
using System.Collections.Generic; 
using System.Data;
using System.Linq;
using System.Text;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.EAP.DataStruct;
using Ufida.T.ME.BE;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Interface;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.QueryExt.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.ME.DTO;
using Ufida.T.DR.Base;
using Ufida.T.AA.DR.Interface;
using Ufida.T.EAP.ErrorInfo;

namespace Ufida.T.ME.BP
{
    /// <summary>
    /// Business process for the IntegralAdjust entity and its DTO; it has no fields, and every
    /// method gets its services and DB sessions per call.
    /// </summary>
    public class IntegralAdjustBP : BusinessEntityBpBase<IntegralAdjust, IntegralAdjustDTO>
    {
        /// <summary>
        /// Builds a new adjustment DTO for the entry form. When args is given, it is used as a
        /// member ID and the member is loaded with only the paths in the OPath string, including
        /// the type's discount and integral flags.
        /// </summary>
        public override IntegralAdjustDTO GetInstance(object args)
        {
            IntegralAdjustDTO result = new IntegralAdjustDTO();
            var persist = new NewDTOPersister();
            OqlCommand command = new OqlCommand()
            {
                OPathStr = "MemberDTO.Code,MemberDTO.Name,MemberDTO.CardCode,MemberDTO.Mobilephone,MemberDTO.MemberType.{ID,Code,Name,IsDiscount,IsIntegral},ts"
            };
            if (args != null)
            {
                AA.DR.DTO.MemberDTO member = persist.SearchByID(new AA.DR.DTO.MemberDTO(), args, command) as AA.DR.DTO.MemberDTO;
                result.Member = member;
            }
            // The default adjustment date is the user's login date, not the current clock.
            result.AdjustDate = BusinessContext.Current.UserInfo.LoginDate;
            return result;
        }
        /// <summary>
        /// 会员积分调整
        /// </summary>
        /// <param name="ids"></param>
        /// <param name="dto"></param>
        /// <returns></returns>
        public bool IntegralAdjust(string[] ids, IntegralAdjustDTO dto)
        {
            // Loads each member by ID, one service call per ID, with the fields the later checks
            // read. An empty ids array gives an empty list, which finds no lock rows, skips both
            // loops in AdjustIntegral and still returns true.
            IList<AA.DR.DTO.MemberDTO> mList = new List<AA.DR.DTO.MemberDTO>();
            var memberService = ServiceFactory.getService<AA.DR.Interface.IMember>();
            foreach (string id in ids)
            {
                AA.DR.DTO.MemberDTO member = memberService.FindById("ID,Code,BalanceIntegral,TotalIntegral,MemberState,MemberType.{ID,Code,Name,IsDiscount,IsIntegral},ts,uid", id);
                mList.Add(member);
            }
            // Cast and ToList produce the List<T> that ExecAdjustIntegral takes.
            return ExecAdjustIntegral(mList.Cast<AA.DR.DTO.MemberDTO>().ToList(), dto);
        }
        /// <summary>
        /// 会员规则 老积分调整查询条件
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="searchStyle"></param>
        /// <returns></returns>
        public bool IntegralAdjustAllQuery(IntegralAdjustDTO dto, SearchStyle searchStyle)
        {
            ISearchService query = ServiceFactory.getService<ISearchService>();
            AA.DR.Interface.IMember m = ServiceFactory.getService<AA.DR.Interface.IMember>();
            string AuthSql = CommonFunctionHelper.GetMemberDTOAuth();
            // The filter is the user's current search plan for the member integral list, with the
            // member permission SQL appended after a space, so every member that plan matches is
            // adjusted.
            string sql = query.GetCurrentSearchPlanSQLWhere("AADR_MemberIntegralList", searchStyle) + " " + AuthSql;
            // The combined clause is passed to FindListNoAuth as its filter.
            IList mlist = m.FindListNoAuth("ID,Code,BalanceIntegral,TotalIntegral,MemberState,MemberType.{ID,Code,Name,IsDiscount,IsIntegral},ts,uid", sql);
            return ExecAdjustIntegral(mlist.Cast<AA.DR.DTO.MemberDTO>().ToList(), dto);
        }

        /// <summary>
        /// 更新会员积分
        /// </summary>
        /// <param name="idmember"></param>
        /// <param name="adjustIntegral"></param>
        private void PersistMemberIntegralAdjust(string idmember, decimal adjustIntegral)
        {
            var member = ServiceFactory.getService<AA.DR.Interface.IMember>().FindById(idmember);
            decimal oldBalanceIntegral = member.BalanceIntegral.SafeDecimal();
            decimal oldTotalIntegral = member.TotalIntegral.SafeDecimal();

            /***更新会员积分：积分余额和累计积分均加上调整积分***/
            string sel_sql = string.Format("select balanceintegral from aa_dr_member_integral where idmember={0};", member.ID);
            // Adds the signed adjustment to both balance and total in one statement, with ISNULL
            // treating a missing value as zero; e.g. balance 100, total 500 and adjustment -30
            // give 70 and 470.
            string upd_sql = string.Format("UPDATE aa_dr_member_integral SET balanceintegral=ISNULL(balanceintegral,0)+{0},totalintegral=ISNULL(totalintegral,0)+{0} where idmember={1}", adjustIntegral, member.ID);
            var db = DBSessionFactory.getDBSession();
            try
            {
                // The balance is read before and after the update on the same session, so the log
                // shows the actual change, while the total in the log comes from the member
                // service read.
                var befb = db.findValue(sel_sql).SafeDecimal();
                var executeResult= db.execute(upd_sql);
                var affb = db.findValue(sel_sql).SafeDecimal();
                LogContext.MemberLog.Warn($"积分调整_调整前积分余额：{befb},累计积分：{oldTotalIntegral},调整后积分余额：{affb},;更新会员积分的SQL:{upd_sql};执行结果：{executeResult}");
            }
            catch (Exception ex)
            {
                // The error is logged with the member ID and rethrown, which stops
                // AdjustIntegral's write loop at this member.
                LogContext.MemberLog.Error($"积分调整失败，对应会员ID：{member.ID}；错误信息：{ex}");
                throw;
            }
         
        }


        // 是否进入锁
        private bool hasLock(DBSession lock_db, List<AA.DR.DTO.MemberDTO> memberDTOList)
        {
            // 操作会员积分需要先锁定会员积分记录         
            string sql = "select id from AA_DR_Member where code in ('" + string.Join("','", memberDTOList.Select(a => EscapeSqlValue(a.Code)))+"');";       
            // Member IDs are found by code, with each code quoted after EscapeSqlValue; a list
            // with no codes yields "in ('')", which matches nothing.
            var idlist = new List<string>();
            foreach (DataRow rs in lock_db.findDataTable(sql).Rows)
            {
                // 添加会员ID进入待锁列表
                var id = Convert.ToString(rs["id"]);
                idlist.Add(id);
            }
            // Updating ME_Integral_Lock rows inside the open transaction holds their row locks
            // until rollback. A second adjustment on the same members therefore waits here rather
            // than interleaving balance updates. If no codes match, idlist is empty and no
            // lock row is updated.
            var updatesql = "update ME_Integral_Lock set code=1 WHERE id in (" + string.Join(",", idlist) + ");";
            // The update text is logged even when the count check below skips running it.
            LogContext.MemberLog.Warn("hasLock_updatesql:" + updatesql);
            if (idlist.Count > 0)
                lock_db.executeNonQuery(updatesql);
            
            // Returns false here, so ExecAdjustIntegral goes on to AdjustIntegral; the waiting
            // effect comes only from the update above.
            return false;
        }

        /// <summary>
        /// 会员积分调整入口
        /// </summary>
        /// <param name="memberDTOList"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public bool Create(IList<AA.DR.DTO.MemberDTO> memberDTOList, Dictionary<string, object> param)
        {
            // The raw parameters are logged as JSON before any of them is parsed.
            LogContext.MemberLog.Warn($"积分调整开始：{Newtonsoft.Json.JsonConvert.SerializeObject(param)}");

            var adjustInfo = new IntegralAdjustDTO();
            // adjustIntegral must be present and parse as a decimal, and adjustReasonName must be
            // present; otherwise this throws before any lock is taken.
            adjustInfo.AdjustIntegral = decimal.Parse(param["adjustIntegral"].ToString());
            // Only the reason text is set here, so when AdjustReasonID is null, each detail record
            // takes its change reason from this text.
            adjustInfo.AdjustReason = param["adjustReasonName"].ToString();
            
            // AdjustIntegral sets AdjustDate again for each member, so this value is replaced.
            adjustInfo.AdjustDate = DateTime.Now;
            var members = new List<AA.DR.DTO.MemberDTO>();

            // The supplied members are copied into a List<T> as they are; AdjustIntegral resolves
            // them again from the database by card code, code or phone.
            foreach (var member in memberDTOList)
            {
                members.Add(member);
            }
            return ExecAdjustIntegral(members, adjustInfo);
        }

        /// <summary>
        /// 执行会员积分调整，开启DB事务锁定并写入会员积分
        /// </summary>
        /// <param name="mList"></param>
        /// <param name="integralAdjustDTO"></param>
        /// <returns></returns>
        private bool ExecAdjustIntegral(List<AA.DR.DTO.MemberDTO> mList, IntegralAdjustDTO integralAdjustDTO)
        {
            // This session holds the lock rows: hasLock's update runs inside its transaction, and
            // the finally block rolls it back and closes it on every path.
            var lock_dbs = DBSessionFactory.getUserCtrlTranSession();
            try
            {
                lock_dbs.beginTransaction();
                if (!hasLock(lock_dbs, mList))
                {
                    // The return leaves the try block only after finally runs, so the lock rows
                    // are released after all member writes have finished or failed.
                    return AdjustIntegral(mList, integralAdjustDTO);
                }
            }
            catch (Exception ex)
            {
                LogContext.MemberLog.Error($"积分调整失败；{ex}");
                throw;
            }
            finally
            {
                lock_dbs.rollback();
                lock_dbs.close();
            }
            // Reached only when hasLock returns true.
            return false;

        }

        /// <summary>
        /// 积分调整,只持久化会员积分变更记录，会员积分在DB端进行计算
        /// </summary>
        /// <param name="memberDTOList">会员list</param>
        /// <param name="dto">积分调整显示的参数：调整积分、积分变更原因</param>
        /// <returns></returns>
        private bool AdjustIntegral(List<AA.DR.DTO.MemberDTO> memberDTOList, IntegralAdjustDTO dto)
        {
            LogContext.MemberLog.Warn("积分调整进入");
            // One exception object is shared by all rejections. Each check adds its reason under
            // the same Data key and throws at once, so only one reason is ever added.
            var errorInfo = new Exception("积分调整异常");

            var persist = new NewDTOPersister();  //会员积分调整表的DTO
            var enumService = ServiceFactory.getService<IEnumService>();
            var memberService = ServiceFactory.getService<AA.DR.Interface.IMember>();
            // The current user supplies the marketing organ written onto each detail record.
            var user = (EAP.Privilege.DTO.UserDTO)ServiceFactory.getService<EAP.Privilege.Interface.IUserService>().GetCurrentUser();
            //根据前端传入的member查询数据库中的member
            var tempPersister = new NewDTOPersister();
            // One OqlCommand is reused for every member, and its WhereOql is replaced on each
            // pass.
            var oqlcommand = new OqlCommand();
            IList dataBaseMemberList = new List<object>();
            foreach (var m in memberDTOList)
            {
                //默认都不是空就可以查询到member
                string wheresql = " 1=2 ";
                if (!string.IsNullOrEmpty(m.CardCode))
                {
                    wheresql += " or MemberDTO.CardCode in ('" + EscapeSqlValue(m.CardCode) + "')";
                }
                if (!string.IsNullOrEmpty(m.Code))
                {
                    wheresql += " or MemberDTO.Code in ('" + EscapeSqlValue(m.Code) + "')";
                }
                if (!string.IsNullOrEmpty(m.Mobilephone))
                {
                    wheresql += " or MemberDTO.Telephone in ('" + EscapeSqlValue(m.Mobilephone) + "') or MemberDTO.Mobilephone in ('" + EscapeSqlValue(m.Mobilephone) + "')";
                }
                oqlcommand.WhereOql = wheresql;
                var result= tempPersister.Search(new AA.DR.DTO.MemberDTO(), oqlcommand);
                // If several rows match, for instance one member's card code and another member's
                // phone, only the first row is kept. The message names the card code even when the
                // match was by code or phone.
                if (result.Count == 0)
                {
                    errorInfo.Data.Add("失败原因：", "没有查询到会员卡号为：" + m.CardCode + "的会员");
                    throw errorInfo;
                }
                else
                {
                    dataBaseMemberList.Add(result[0]);
                }
            }

            // All members are resolved before any of them is written. A lookup miss therefore
            // aborts before any change. State and type checks also run for every member before
            // any of them is written.
            foreach (AA.DR.DTO.MemberDTO eme in dataBaseMemberList)
            {
                // Any member whose state item ID is not 1636 is rejected.
                if (eme.MemberState.Id != "1636")
                {
                    errorInfo.Data.Add("失败原因：", "会员卡号为：" + eme.CardCode + "的会员没有启用");
                    throw errorInfo;
                }

                
                // A member with no type passes this check; only IsIntegral equal to false is
                // rejected.
                if (eme.MemberType != null && eme.MemberType.IsIntegral == false)
                {
                    errorInfo.Data.Add("失败原因：", "会员卡号为：" + eme.CardCode + "的会员没有积分功能");
                    throw errorInfo;
                }

                // Members for which IsEnableUMemberAndUID returns true are rejected, and the
                // message asks for the points to be adjusted online.
                if (memberService.IsEnableUMemberAndUID(eme.ID))
                {
                    errorInfo.Data.Add("失败原因：", "[" + eme.Code + "]是U会员，请在线上调整积分！");
                    throw errorInfo;
                }

            }

            foreach (AA.DR.DTO.MemberDTO eme in dataBaseMemberList)
            {
                // Because the same amount applies to every member, a zero adjustment writes
                // nothing for anyone, and the method still returns true.
                if (dto.AdjustIntegral == 0) continue;
                var integralAdjustDTO = dto.Clone() as IntegralAdjustDTO;
                integralAdjustDTO.Member = eme;
                integralAdjustDTO.AdjustDate = DateTime.Now;
                integralAdjustDTO.Idmember = eme.ID;


                // When a reason item is set, its name replaces any free-text reason on the
                // adjustment record.
                if (integralAdjustDTO.AdjustReasonID != null)
                {
                    integralAdjustDTO.AdjustReason = integralAdjustDTO.AdjustReasonID.Name;
                }

                //保存会员积分调整表
                persist.Create(integralAdjustDTO);              
                // Each member gets three writes in this order: the adjustment record, the
                // point-detail record and the SQL balance update. A failure in any of them stops
                // the loop, and this method does not undo the writes already made for earlier
                // members.
                var memberIntegralDetailsDTO = new AA.DR.DTO.MemberIntegralDetailsDTO();
                memberIntegralDetailsDTO.Idmember = eme.ID;
                memberIntegralDetailsDTO.Integral = integralAdjustDTO.AdjustIntegral;
                memberIntegralDetailsDTO.Member = eme;
                memberIntegralDetailsDTO.Maker = BusinessContext.Current.UserInfo.PersonName;
                memberIntegralDetailsDTO.MakerId = BusinessContext.Current.UserInfo.UserID;
                memberIntegralDetailsDTO.IntegralType = enumService.getEnumItem("1640");//手工调整
                // The detail record uses the same timestamp as the adjustment record.
                memberIntegralDetailsDTO.CreateDate = integralAdjustDTO.AdjustDate;
                memberIntegralDetailsDTO.IdmarketingOrgan = user.IdMarketingOrgan;
                memberIntegralDetailsDTO.MarketingOrgan = user.MarketingOrganDTO;
                // With a reason item, both its name and the item are stored; otherwise a non-empty
                // free-text reason is used, and if neither exists the change reason stays unset.
                if (integralAdjustDTO.AdjustReasonID != null)
                {
                    memberIntegralDetailsDTO.IntegralChangeReason = integralAdjustDTO.AdjustReasonID.Name;
                    memberIntegralDetailsDTO.AdjustReasonID = integralAdjustDTO.AdjustReasonID;
                }
                else
                {
                    if (!string.IsNullOrEmpty(integralAdjustDTO.AdjustReason))
                        memberIntegralDetailsDTO.IntegralChangeReason = integralAdjustDTO.AdjustReason;
                }
                memberService.AddMemberIntegralDetail(memberIntegralDetailsDTO);

                //更新会员积分
                PersistMemberIntegralAdjust(eme.ID.ToString(), integralAdjustDTO.AdjustIntegral);
            }

            LogContext.MemberLog.Warn("积分调整结束");
            return true;
        }

        /// <summary>     
        /// 积分调整查询
        /// </summary>
        /// <param name="memberDTOList">会员list</param>
        /// <returns></returns>
        public System.Collections.IList Query(IList<AA.DR.DTO.MemberDTO> memberDTOList)
        {
            // Fetches page 0 with a page size of 1000 and rejects the result when the total count
            // is above 1000; exactly 1000 records are still returned.
            int pagenum = 0;
            int pagesize = 1000;
            var oql = BuildersOqlCommon(memberDTOList);
            int recordCount, totalPageCount;
            var sourcetable = (new NewDTOPersister()).SearchTablePage(out recordCount, out totalPageCount, pagenum, pagesize, new AA.DR.DTO.MemberIntegralDetailsDTO(), oql);
            if (recordCount > 1000)
            {
                throw new BusinessException("查询数据总数已超过1000条，请减少查询的会员数或使用integral/QueryPage接口分页查询");
            }
            var list = Table2List(sourcetable);
            return list;
        }


        /// <summary>
        /// querypage接口与query相似，只是额外传递分页信息
        /// </summary>
        /// <param name="memberDTOList"></param>
        /// <param name="pageNum"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public AA.DR.DTO.MemberOpenAPIModel QueryPage(IList<AA.DR.DTO.MemberDTO> memberDTOList,int pageNum=0,int pageSize=10)
        {
            // Runs the same query as Query but with no size cap. pageNum and pageSize go to
            // SearchTablePage unchanged and are returned with the record and page counts it
            // reports.
            var resultModel = new AA.DR.DTO.MemberOpenAPIModel();
            var oql = BuildersOqlCommon(memberDTOList);
            int recordCount, totalPageCount;
            var sourcetable = (new NewDTOPersister()).SearchTablePage(out recordCount, out totalPageCount, pageNum, pageSize, new AA.DR.DTO.MemberIntegralDetailsDTO(), oql);
            var list = Table2List(sourcetable);
            resultModel.Data = list;
            resultModel.TotalCount = recordCount;
            resultModel.TotalPage = totalPageCount;                                 
            resultModel.PageSize = pageSize;
            resultModel.PageNum = pageNum;
            return resultModel;
        }

        /// <summary>
        /// 返回值进行统一
        /// </summary>
        /// <returns></returns>
        private List<object> Table2List(UFTable table)
        {
            // Maps each row to an anonymous object with fixed property names. The columns read
            // here match the select list built in BuildersOqlCommon, e.g.
            // [Member.MemberState].Name is read as Member_MemberState_Name.
            List<object> list = new List<object>();
            foreach (DataRow row in table.DataTable.Rows)
            {
                var item = new
                {
                    MemberID = row["Member_ID"],
                    MemberCode = row["Member_Code"],
                    MemberName = row["Member_Name"],
                    CardCode = row["Member_CardCode"],
                    MemberState = row["Member_MemberState_Name"],
                    IdentificationCode = row["Member_IdentificationCode"],
                    IntegralType = row["IntegralType_Name"],
                    CreateDate = row.IsNull("CreateDate") ? "" : TPDateTime.ToString(Convert.ToDateTime(row["CreateDate"])),
                    VoucherCode = row["VoucherCode"],
                    Integral = row["Integral"],
                    integralChangeReason = row["integralChangeReason"]
                };
                list.Add(item);
            }
            return list;
        }

        /// <summary>
        /// Gathers card codes, codes and phones from all members into three lists, each value
        /// quoted and followed by a comma. The trailing comma is removed, and one IN clause per
        /// non-empty list is ORed onto 1=2. E.g. codes A01 and A02 alone give " 1=2  or Member.Code
        /// in ('A01','A02')". An empty member list leaves only 1=2, so no rows come back.
        /// </summary>
        private OqlCommand BuildersOqlCommon(IList<AA.DR.DTO.MemberDTO> memberDTOList)
        {
            StringBuilder codesb = new StringBuilder();
            StringBuilder cardcodesb = new StringBuilder();
            StringBuilder mobilephonesb = new StringBuilder();
            foreach (var m in memberDTOList)
            {
                if (!string.IsNullOrEmpty(m.CardCode))
                {
                    cardcodesb.Append("'" + EscapeSqlValue(m.CardCode) + "',");
                }
                if (!string.IsNullOrEmpty(m.Code))
                {
                    codesb.Append("'" + EscapeSqlValue(m.Code) + "',");
                }
                if (!string.IsNullOrEmpty(m.Mobilephone))
                {
                    mobilephonesb.Append("'" + EscapeSqlValue(m.Mobilephone) + "',");
                }
            }
            string wheresql = " 1=2 ";
            if (!string.IsNullOrEmpty(cardcodesb.ToString()))
            {
                string cardcode = cardcodesb.ToString().Remove(cardcodesb.Length - 1);
                wheresql += " or Member.CardCode in (" + cardcode + ")";
            }
            if (!string.IsNullOrEmpty(codesb.ToString()))
            {
                string code = codesb.ToString().Remove(codesb.Length - 1);
                wheresql += " or Member.Code in (" + code + ")";
            }
            if (!string.IsNullOrEmpty(mobilephonesb.ToString()))
            {
                string mobilephone = mobilephonesb.ToString().Remove(mobilephonesb.Length - 1);
                wheresql += " or Member.Telephone in (" + mobilephone + ") OR Member.Mobilephone in (" + mobilephone + ")";
            }

            // Rows are sorted by member code, then creation date, then integral type name, so each
            // member's history is in date order.
            OqlCommand command = new OqlCommand()
            {
                SelectOql = "[Member].code,[Member].cardcode,[Member].name ,[Member.MemberState].Name ,[Member].identificationcode ,[IntegralType].Name ,[MemberIntegralDetailsDTO].createdate ,[MemberIntegralDetailsDTO].vouchercode ,[MemberIntegralDetailsDTO].integral,[Member].id,[MemberIntegralDetailsDTO].integralChangeReason ",
                WhereOql = wheresql + " order by [Member].code,[MemberIntegralDetailsDTO].createdate,[IntegralType].Name ",
            };
            return command;
        }

        /// <summary>
        /// 判断会员积分变更原因是否存在
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool IsExistAdjustReason(string name)
        {
            var db = DBSessionFactory.getDBSession();
            // Counts the enum items with the given name under the enum named IntegralAdjustReason;
            // any count other than zero means the reason exists.
            string sb = string.Format(" idEnum in(select id from eap_Enum where Name='IntegralAdjustReason') and Name='{0}'", EscapeSqlValue(name));
            if (db.getCount("eap_EnumItem", sb) != 0)
            {
                return true;
            }
            return false;
        }    

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted SQL literal. null is returned
        /// as null, which the string concatenation and formatting above turn into an empty string.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
