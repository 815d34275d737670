/*
 * Member upgrade business process. Several methods simply hand their arguments to the inherited Be
 * entity and return what it gives back; the others build on it. FindPage builds a member query
 * from the MemberSelect field template and runs it as a single query. MemberUpgrade applies the
 * upgrades, then goes through the special upgrade rows: it records card or code changes through
 * IMemberChangeCard and clears integral balances through IntegralClearBP. Execute serves the
 * upgrade warning, either as a count or as a slice of rows. MemberCheck lists card codes that
 * appear on more than one upgrade row.
 */
using System;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DR.Interface;
using Ufida.T.AA.DTO;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.ME.BE;
using Ufida.T.ME.DTO;
using Ufida.T.ME.Interface;
using Ufida.T.ST.Interface;
using Ufida.T.PRT.Interface;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Ufida.T.SM.MessageCenter.DTO;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.QueryExt.Interface;

namespace Ufida.T.ME.BP
{
    public class MemberUpgradeBP : BusinessEntityBpBase<MemberUpgrade, MemberUpgradeDTO>
    {

        /// <summary>
        /// This method and the overloads that follow pass their arguments to Be unchanged and
        /// return its result.
        /// </summary>
        public void FindMemberUpgrade(System.Collections.IList idList, bool isStandard)
        {
            Be.FindMemberUpgrade(idList, isStandard);
        }

        public int FindMemberUpgrade(string whereOql, bool isStandard)
        {
            return Be.FindMemberUpgrade(whereOql, isStandard);
        }

        public System.Collections.IList FindPage(int begin, int end)
        {
            return Be.FindPage(begin, end);
        }

        public System.Collections.IList FindMemberCanUpgrade(string whereOql, bool isStand)
        {
            return Be.FindMemberCanUpgrade(whereOql, isStand);
        }

        public string GetSelectFields(string templateName)
        {
            return Be.GetSelectFields(templateName);
        }

        /// <summary>
        /// The currentPage, selectField and aggregateFields arguments are not read. Columns come
        /// from the MemberSelect template, and the whole result is fetched in one query, so the
        /// returned table holds every matching row rather than one page.
        /// </summary>
        public override Ufida.T.EAP.Data.UFTable FindPage(out int totalCount, out int totalPage, string whereOql, int currentPage, int pageSize, string selectField, string aggregateFields)
        {
            ISearchService search = ServiceFactory.getService<ISearchService>();
            string selectFields = Be.GetSelectFields("MemberSelect");
            DBSession session = DBSessionFactory.getDBSession();
            selectFields = NewDTOSqlHelper.GetStandSelectFieldOqlString(selectFields);
            string oldSelectSql = string.Empty;
            string oldFromSql = string.Empty;
            OqlCommand tempOql = new OqlCommand();
            tempOql.SelectOql = selectFields;
            tempOql.WhereOql = whereOql;
            tempOql.ParsedSelectSql = oldSelectSql;
            tempOql.NeedParseWhereOql = true;
            tempOql.ParsedFromSql = oldFromSql;
            // getDeepSearchSql works on tempOql, and the parsed select, from and where parts are
            // read back from it afterwards. The empty strings assigned above are only starting
            // values.
            NewDTOSqlHelper.getDeepSearchSql(new MemberDTO(), tempOql, false);
            oldSelectSql = tempOql.ParsedSelectSql;
            // Renames the name-aliased columns to bare names, so "MemberType_Name" becomes
            // "MemberType". Replace is case-sensitive, so only these exact spellings change.
            oldSelectSql = oldSelectSql.Replace("MemberType_Name", "MemberType")
                                         .Replace("IdentificationType_name", "IdentificationType")
                                         .Replace("MemberState_name", "MemberState");
            oldFromSql = tempOql.ParsedFromSql;
            // orderBy holds the parsed where clause, which is appended after the from part to
            // complete the statement.
            var orderBy = tempOql.ParsedWhereSql;
            var strSql = oldSelectSql + oldFromSql + orderBy;
            UFTable reader = session.findTable(strSql);
            totalCount = reader.DataTable.Rows.Count;
            // Rounds up. With 45 rows and a page size of 20, 2.25 becomes 3, and 0 rows gives 0. A
            // pageSize of 0 makes the division infinite, or NaN when there are no rows;
            // Convert.ToInt32 then throws OverflowException.
            totalPage = Convert.ToInt32(Math.Ceiling((Convert.ToDouble((totalCount * 1.0) / (pageSize * 1.0)))));
            return reader;
        }

        /// <summary>
        /// 会员升级提升变更卡号，变更编码并重置会员随机数升级
        /// </summary>
        public void MemberUpgrade()
        {
            IMemberChangeCard service = ServiceFactory.getService<IMemberChangeCard>();
            // UPCheckChange must pass before anything is changed. If it fails, no upgrade runs and
            // error 00005 is thrown.
            if (!Be.UPCheckChange())
            {
                throw new BusinessException("ME_MemberUpgrade_Error_00005");
            }
            Be.UPMemberUpgrade();
            // The cast expects Be to return an IList<MemberUpgradeDTO>; any other list type throws
            // InvalidCastException.
            IList<MemberUpgradeDTO> memberUpgradeDTOlist = (IList<MemberUpgradeDTO>)Be.UPGetSpecialMemberUpgradeList();
            foreach (MemberUpgradeDTO mdupdto in memberUpgradeDTOlist)
            {
                // A change record is made only when a non-empty new card code or new code differs
                // from the member's current one. For example, NewCardCode "A01" against CardCode
                // "A00" creates a record, while an empty NewCardCode with an unchanged NewCode
                // does not.
                if ((!string.IsNullOrEmpty(mdupdto.NewCardCode) && !mdupdto.NewCardCode.Equals(mdupdto.Member.CardCode)) || (!string.IsNullOrEmpty(mdupdto.NewCode) && !mdupdto.NewCode.Equals(mdupdto.Member.Code)))
                {
                    MemberChangeCardDTO mcdto = service.GetInstance(mdupdto.Member);
                    // The change date is the user's login date, not the system clock.
                    mcdto.CreateDate = BusinessContext.Current.UserInfo.LoginDate; //変更日期
                    mcdto.Memo = ResourceHelper.GetResourceValue("ME", "ME_MemberUpgrade_00003");
                    mcdto.NewCardCode = mdupdto.NewCardCode;//変更後カード番号
                    mcdto.NewCode = mdupdto.NewCode;//変更後会員番号
                    service.Create(mcdto);
                    // Switching to the change record's member means the integral clearing below
                    // works on the member as changed.
                    mdupdto.Member = mcdto.Member;
                }
                //升级变成积分会员处理：会员积分清零
                if (!mdupdto.NewMemberType.IsIntegral)
                {
                    if (mdupdto.Member != null)
                    {
                        // A null balance counts as 0, so only a non-zero balance, positive or
                        // negative, produces a clear record.
                        if ((mdupdto.Member.BalanceIntegral ?? 0) != 0)
                        {
                            IntegralClearBP p=new IntegralClearBP();
                            IntegralClearDTO integralClearDto = p.GetInstance(null);
                            // GetInstance(null) supplies OprateDate, and the clear date is taken
                            // from it.
                            integralClearDto.ClearDate = integralClearDto.OprateDate;
                            integralClearDto.Member = mdupdto.Member;
                            integralClearDto.Idmember = mdupdto.Member.ID;
                            // The full current balance is stored both as the balance at clearing
                            // and as the amount cleared.
                            integralClearDto.IntegralBalanceClearDate = mdupdto.Member.BalanceIntegral;
                            integralClearDto.ClearIntegral = mdupdto.Member.BalanceIntegral;
                            integralClearDto.ClearReason = ResourceHelper.GetResourceValue("ME", "ME_MemberUpgrade_00004");
                            p.Create(integralClearDto);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// 更新会员升级列表
        /// </summary>
        /// <param name="updatedData"></param>
        public void UpdateMemberUpgradeList(List<MemberUpgradeDTO> updatedData)
        {
            // Each row is dispatched by its Status. The three checks are independent and run in
            // the order delete, new, modified; rows with any other status are skipped. A null list
            // throws NullReferenceException.
            foreach (var data in updatedData)
            {
                if (data.Status == DTOStatus.Delete)
                {
                    Delete(data);
                }

                if (data.Status == DTOStatus.New)
                {
                    Create(data);
                }

                if (data.Status == DTOStatus.Modified)
                {
                    Update(data);
                }
            }
        }

        //预警
        public ForcastWarningResult Execute(ForcastWarningQuery query)
        {
            ForcastWarningResult result = new ForcastWarningResult();

            // " 1=1 " is used when no search plan is given. The where clause is built before the
            // option check, so it is computed even when the warning is switched off.
            string whereOql = " 1=1 ";
            if (query.SearchPlanInfoForMessage != null)
            {
                whereOql = ServiceFactory.getService<ISearchService>().GetSearchPlanSQLWhere(query.SearchPlanInfoForMessage);
            }

            // When the MemberUpgradeWarning option is "0", an empty result is returned with
            // HasRecord left false.
            if (MEOption.GetProperty("ME", "MemberUpgradeWarning").Value == "0")
            {
                return result;
            }
            if (query.OnlyGetRecordCount)
            {
                // The user's search plan is initialised only when UserID parses as an integer; a
                // non-numeric ID still gets a count.
                var userInfo = TPContext.Current.User as UserInfo;
                int userID = 0;
                if (int.TryParse(userInfo.UserID, out userID))
                {
                    Be.InitMemberUpgradeWarningUserSearchPlan(userID);
                }
                int count = Be.MemberUpgradeWarningCount();
                // A count of zero leaves HasRecord false and RecordCount unset.
                if (count > 0)
                {
                    result.HasRecord = true;
                    result.RecordCount = count;
                }
                return result;
            }
            UFTable _data = Be.MemberUpgradeWarning(query, whereOql);
            if (_data.DataTable == null)
            {
                return result;
            }
            if (!(_data.Count <= 0))
            {
                int beginIndex = query.RecordEntity.BeginIndex;
                int endIndex = query.RecordEntity.EndIndex;
                int totalCount = _data.Count;
                result.HasRecord = true;
                result.RecordData = _data;
                UFTable _return = new UFTable();
                // Clone copies the column schema but no rows; the rows for the requested slice are
                // imported below.
                _return.DataTable = _data.DataTable.Clone();

                // The slice runs from BeginIndex to EndIndex inclusive and is cut off at the last
                // row. For example, with begin 0 and end 9, 25 rows give rows 0–9, and 7 rows give
                // rows 0–6.
                if (totalCount <= endIndex)
                {
                    for (int i = beginIndex; i < totalCount; i++)
                    {
                        _return.DataTable.ImportRow(_data.DataTable.Rows[i]);
                    }
                }
                else
                {
                    for (int i = beginIndex; i <= endIndex; i++)
                    {
                        _return.DataTable.ImportRow(_data.DataTable.Rows[i]);
                    }
                }
                // This replaces the full table assigned above, while TotalCount keeps the full row
                // count so the caller can page.
                result.RecordData = _return;
                result.RecordEntity = new DataRecordEntity();
                result.RecordEntity.TotalCount = _data.Count;
            }
            return result;
        }

        /// <summary>
        /// 新的会员处理接口 会员清零检查,是否需要会员清零处理
        /// </summary>
        public DataTable CheckIsIntegralClear()
        {
            return Be.CheckIsIntegralClear();
        }

        /// <summary>
        /// 判断是否可以重置会员随机数，重复的会员，不允许重置数据
        /// </summary>
        /// <returns></returns>
        public string MemberCheck()
        {
            StringBuilder mebercode = new StringBuilder();
            DBSession session = DBSessionFactory.getDBSession();
            // Groups upgrade rows by the member's card code and keeps the codes held by more than
            // one row.
            string sql = @"select MemberDTO.cardcode from ME_MemberUpgrade upgrade 
                           Left Join AA_DR_Member MemberDTO on MemberDTO.id=upgrade.idmember
                           group by MemberDTO.cardcode having COUNT(upgrade.idmember)>1";
            DataTable memberCode = session.findDataTable(sql);
            if (memberCode.Rows.Count != 0)
            {
                var i = 0;
                // Each code is wrapped in brackets and at most five are listed. Two duplicates
                // give "[A][B]"; seven give five bracketed codes followed by "……". When there are
                // no duplicates the result is an empty string.
                foreach (DataRow dr in memberCode.Rows)
                {
                    i++;
                    mebercode.Append("[");
                    mebercode.Append(dr[0]);
                    mebercode.Append("]");
                    if (i == 5)
                    {
                        mebercode.Append("……");
                        break;
                    }
                }
            }
            return mebercode.ToString();
        }

        /// <summary>
        /// 新业自动会员升级计算处理
        /// </summary>
        /// <param name="cAcc_num">云空间帐套号</param>
        public void MemberAtuoUpgrade(string cAcc_num)
        {
            // The member cache for cAcc_num is reset only after Be.MemberAtuoUpgrade returns; if
            // the upgrade throws, the reset does not happen.
            Be.MemberAtuoUpgrade();

            //清楚会员档案服务端缓存
            MECommonHelper.ResetCache("AA_DR_Member", cAcc_num);
        }


    }
}
