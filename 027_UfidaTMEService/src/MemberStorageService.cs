/*
 * Exposes member stored-value voucher operations as a service. Most methods create a new
 * MemberStorageBP for each call and pass the arguments straight through; two of them use the
 * inherited Bp instance instead. Some methods catch every exception, write it to
 * LogContext.MemberLog and return null, so their callers must treat null as failure. The others
 * let BP exceptions reach the caller. CreateMemberStorage branches on the IsPosPost key: when that
 * key is present, OpenAPIMemberStorageSetUser opens an account context for AccNum and installs the
 * voucher maker as the current user. It then stamps two enum-derived fields and saves through the
 * BP.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.BusinessApplication.BusinessVoucher;
using Ufida.T.DR.Base;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Data;
using Ufida.T.ME.BP;
using Ufida.T.ME.DTO;
using Ufida.T.ME.Interface;
using Ufida.T.PRT.Interface;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Interface;
using System.Collections;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.EAP.Privilege.Interface;

namespace Ufida.T.ME.Service
{
    /// <summary>
    /// Inherits the generic voucher service base over MemberStorageBP and MemberStorageDTO. The Bp
    /// member used by QueryLog and QueryMemberStorage comes from that base, so those two calls
    /// share one BP. Every other method builds its own MemberStorageBP.
    /// </summary>
    public class MemberStorageService : BusinessVoucherServiceBase<MemberStorageBP, MemberStorageDTO>,
    IMemberStorage, IToBeAudit, IVoucherQuery
    {
        #region ---虚拟单据表---

        public ToBeAuditResult Execute(ToBeAuditQuery c)
        {
            return null;
        }

        public VoucherQueryResult Execute(VoucherQueryContext c)
        {
            return null;
        }
        #endregion

        #region 会员变更
        /// <summary>
        /// 根据表格表头表体（可以没有）多个会员卡号查询多个会员详细信息和最近会员储值单
        /// </summary>
        /// <param name="memberCardCodes">会员卡号</param>
        /// <param name="voucherDate">单据日期</param>
        /// <returns></returns>
        public UFTable CheckAndGetMember(object memberCardCodes, DateTime voucherDate)
        {
            // Any exception from the BP is logged and swallowed. A null result therefore means
            // either that the BP returned null or that the lookup failed.
            try
            {
                return new MemberStorageBP().CheckAndGetMember(memberCardCodes, voucherDate);
            }
            catch (Exception ex)
            {
                LogContext.MemberLog.Error("发生异常", ex);
                return null;
            }
        }

        /// <summary>
        /// 获取会员列表
        /// </summary>
        /// <param name="memberIds"></param>
        /// <param name="voucherDate"></param>
        /// <param name="isIDOrCardCode"></param>
        /// <param name="rowID">针对每行单独获取会员等级信息，在批改的时候需要传入当前修改的单元格的RowID</param>
        /// <param name="isMuti">针对单选表格或批录传入的会员参照回写是特定表头还是指定表体行，true会员参照回写只是小表头上，参照回写整个表格行；false会员参照回写是表头的大表头无论是聚焦表头还是表体都会回写整个表格行</param>
        /// <returns></returns>
        public IList<MemberStorageDetailDTO> MemberChanged(object memberIds, DateTime voucherDate, string isIDOrCardCode, object rowID, bool isMuti)
        {
            try
            {
                // Writes all five arguments to the member log at warning level before the lookup,
                // so every call leaves a trace even when it succeeds.
                LogContext.MemberLog.Warn("[" + MethodBase.GetCurrentMethod().Name + "] is called with params:" + string.Format("memberIds={0} voucherDate={1} isIDOrCardCode={2} rowID={3} isMuti={4}", memberIds, voucherDate, isIDOrCardCode, rowID, isMuti));
                return new MemberStorageBP().MemberChanged(memberIds, voucherDate, isIDOrCardCode, rowID, isMuti);
            }
            catch (Exception ex)
            {
                LogContext.MemberLog.Error("发生异常", ex);
                return null;
            }
        }

        /// <summary>
        /// 取得储值规则将储值金额进行赠送
        /// </summary>
        /// <param name="voucherDate">单据日期</param>
        /// <param name="thisStorageAmount">本次储值金额</param>
        /// <param name="membercode">会员编码</param>
        /// <returns></returns>
        public DataTable GetSingleMemberStorageRules(DateTime voucherDate, string thisStorageAmount, string membercode)
        {
            // There is no try/catch here, unlike CheckAndGetMember and MemberChanged, so
            // exceptions from the rule lookup reach the caller.
            return new MemberStorageBP().GetSingleMemberStorageRules(voucherDate, thisStorageAmount, membercode);
        }

        /// <summary>
        /// 根据FDB查询SQL查询相应字段的会员信息
        /// </summary>
        /// <param name="whereSql"></param>
        /// <returns></returns>
        public UFTable getMemberInfo(string[] whereSql)
        {
            return new MemberStorageBP().getMemberInfo(whereSql);
        }

        #endregion

        #region 获取银行账户信息
        /// <summary>
        /// 从T会员旧服务接口迁移获取相应的银行账户信息
        /// </summary>
        /// <returns></returns>
        public BankAccountDTO GetBankAccount()
        {
            return new MemberStorageBP().GetBankAccount();
        }

        /// <summary>
        /// 取得权限中的银行账户
        /// </summary>
        /// <returns></returns>
        public IList GetAuthBankAccount()
        {
            return new MemberStorageBP().GetAuthBankAccount();

        }
        #endregion

        #region 会员储值方案相关
        /// <summary>
        /// 根据会员ID判断储值方案是否启用
        /// </summary>
        /// <param name="id">会员ID</param>
        public bool IsEnableMemberStorageForMemberId(int id)
        {
            return new MemberStorageBP().IsEnableMemberStorageForMemberId(id);
        }
        /// <summary>
        /// 根据会员卡号或条码判断储值方案是否启用
        /// </summary>
        /// <param name="uid">会员卡号或条码</param>
        public bool IsEnableMemberStorageForMemberUId(int uid)
        {
            return new MemberStorageBP().IsEnableMemberStorageForMemberUId(uid);
        }

        /// <summary>
        /// 根据集合批量保存会员储值单
        /// </summary>
        /// <param name="dtos">新增会员储值单的集合</param>
        /// <param name="param">传入的参数：AccNum账套号  AccID账套内码</param>
        public void CreateBatch(IList<MemberStorageDTO> dtos, Dictionary<string, object> param)
        {
            new MemberStorageBP().CreateBatch(dtos, param);
        }

        //UnifiedWebService 
        /// <summary>
        /// Post(储值单)
        /// </summary>
        /// <param name="dto"></param>
        public void CreateMemberStorage(MemberStorageDTO dto, Dictionary<string, object> param)
        {
            // Only the presence of the IsPosPost key matters, not its value. Any entry, even one
            // holding null or false, sends the voucher through OpenAPIMemberStorageSetUser, which
            // then also needs an AccNum entry in param.
            if (param.ContainsKey("IsPosPost"))
            {
                OpenAPIMemberStorageSetUser(dto, param);
                // Returns here so the voucher, already saved by OpenAPIMemberStorageSetUser, is
                // not saved a second time by the plain BP call below.
                return;
            }

            // On this path the service sets no user and no enum fields; the DTO goes to the BP
            // exactly as the caller sent it.
            new MemberStorageBP().CreateMemberStorage(dto,param);
        }

        #endregion

        #region 获取征收交班过账尚未过账的储值单
        /// <summary>
        ///  获取征收交班过账尚未过账的储值单
        /// </summary>
        /// <param name="poscode"></param>
        /// <param name="shiftCode"></param>
        /// <param name="dailyCode"></param>
        public string GetPosMemberStorageInfo(string poscode, string shiftCode, string dailyCode)
        {
            try
            {
                // Logs the three codes before the query so that a failing call can be matched with
                // its inputs.
                LogContext.MemberLog.Warn("GetPosMemberStorageInfo is called with params : poscode" + poscode + ";shiftCode" + shiftCode + ";dailyCode" + dailyCode);
                return new MemberStorageBP().GetPosMemberStorageInfo(poscode, shiftCode, dailyCode);
            }
            catch (Exception ex)
            {
                // The error log repeats the three codes next to the exception message, and the
                // caller receives null instead of an exception.
                LogContext.MemberLog.Error("[GetPosMemberStorageInfo] " + ex.Message + " params : poscode" + poscode + ";shiftCode" + shiftCode + ";dailyCode" + dailyCode, ex);
                return null;
            }
        }
        /// <summary>
        ///  获取征收交班过账尚未过账的储值单
        /// </summary>
        /// <param name="poscode"></param>
        /// <param name="shiftCode"></param>
        /// <param name="dailyCode"></param>
        public string GetPosMemberStorageAll(string poscode, string shiftCode, string dailyCode)
        {
            return new MemberStorageBP().GetPosMemberStorageAll(poscode, shiftCode, dailyCode);
        }
        #endregion

        #region FineReport场景连续调用

        /// <summary>
        /// 为FR会员余额消费查询提供
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public IList QueryLog(Dictionary<string, object> param)
        {
            // Uses the inherited Bp instance rather than a new MemberStorageBP, so QueryLog and
            // QueryMemberStorage run on the same BP object.
            return Bp.QueryLog(param);
        }
        /// <summary>
        /// 为FR会员余额消费查询提供
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public string QueryMemberStorage(Dictionary<string, object> param)
        {
            return Bp.QueryMemberStorage(param);
        }
        #endregion

        public void MemberStorageAudit(string cAcc_num)
        {
            new MemberStorageBP().MemberStorageAudit(cAcc_num);
        }

        #region -OpenAPIMemberSetUser-
        /// <summary>
        /// OpenAPIMemberSetUser
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="param"></param>
        /// <exception cref="Exception"></exception>
        public void OpenAPIMemberStorageSetUser(MemberStorageDTO dto, Dictionary<string, object> param)
        {
            // AccNum is read before the try block. If the key is missing, the dictionary indexer
            // throws KeyNotFoundException; if the value is not numeric, Convert.ToInt32 throws.
            // Neither of these failures reaches the error log below.
            int iAccNum = Convert.ToInt32(param["AccNum"]);
            // The using block limits the account context to this one save. The ContextManager
            // dictionaries are indexed by iAccNum inside it, and the context is disposed whether
            // the save succeeds or throws.
            using (new ContextManager(iAccNum, false, true))
            {
                try
                {
                    // Loads the voucher maker by dto.MakerId so that the save runs as that user
                    // rather than as the caller.
                    UserDTO user = ServiceFactory.getService<IUserService>().FindById(dto.MakerId);

                    // Builds the session user from the maker's name and password, the data source
                    // and accounting year and month held for iAccNum, and the current time. The
                    // account is taken from the user already present in TPContext.Current.
                    UserInfo user1 = new UserInfo(user.Name, user.Password, ContextManager.DicDsInfo[iAccNum], DateTime.Now, TPContext.Current.User.Account, ContextManager.DicUserInfo[iAccNum].AccEnableYear, ContextManager.DicUserInfo[iAccNum].AccountantMonth)
                    {
                        UserID = user.ID.ToString(),
                        IsAdmin = user.IsAdmin,
                        PersonId = user.PersionId,
                        PersonName = user.PersionName
                    };
                    // The new user is set before the BP call, so the voucher created below is
                    // saved with the maker as TPContext's current user.
                    TPContext.Current.SetUser(user1);


                    var bp = new MemberStorageBP();
                    IEnumService es = ServiceFactory.getService<IEnumService>();
                    // Overwrites whatever the caller sent for DataSource and ReconciliationStatus
                    // with the enum values that have code "01" in the MemberStorageDataSource and
                    // TickState enums.
                    dto.DataSource = es.getEnumValue("MemberStorageDataSource", "01");
                    dto.ReconciliationStatus = es.getEnumValue("TickState", "01");
                    bp.CreateMemberStorage(dto, param);
                }
                catch (Exception ex)
                {
                    // Logs the account number, the maker ID, the message and the stack trace, then
                    // rethrows so the caller still sees the failure.
                    LogContext.MemberLog.Error("AccNum:" + iAccNum.ToString() + ", UserID:" + dto.MakerId + ",  " + ex.Message + " " + ex.StackTrace);
                    throw ex;
                }
            }
        }
        #endregion
        #region 储值单是否过账
        /// <summary>
        /// 储值单是否过账
        /// </summary>
        /// <param name="voucherCode">储值销售单号</param>
        /// <param name="posCode">POS单号</param>
        /// <param name="isShift">是否交班或征收过账，true交班征收过账，false营业过账</param>
        /// <returns></returns>
        public bool GetMemberStorePostStates(string voucherCode, string posCode, bool isShift)
        {
            return new MemberStorageBP().GetMemberStorePostStates(voucherCode, posCode, isShift);
        }
        #endregion

        #region 微服务储值单过账

        /// <summary>
        /// 设置储值单过账状态
        /// </summary>
        public void SetMemberStoragePostStates()
        {
            new MemberStorageBP().SetMemberStoragePostStates();
        }
        #endregion

        #region 储值单从U会员下载

        /// <summary>
        /// 储值单从U会员下载
        /// </summary>
        public void DownLoadMemberStorageFromUMember()
        {
            new MemberStorageBP().DownLoadMemberStorageFromUMember();
        }

        /// <summary>
        /// 提供默认参数的储值单下载方法，目前用于上传下载配置。
        /// </summary>
        public void DownLoadMemberStorageFromUMember(string startTime, string endTime)
        {
            // Text times are converted with DateTime.MinValue as the fallback for the start and
            // DateTime.Now as the fallback for the end. The BP therefore always receives two
            // DateTime values, never strings.
            var startTimeParam = SafeConvert.SafeDateTime(startTime, DateTime.MinValue);
            var endTimeParam = SafeConvert.SafeDateTime(endTime, DateTime.Now);
            new MemberStorageBP().DownLoadMemberStorageFromUMember(startTimeParam, endTimeParam);
        }

        /// <summary>
        /// 储值单从U会员下载:判断下载的储值单存在否，不存在进行下载
        /// </summary>
        /// <param name="externalCode"></param>
        /// <returns></returns>
        public bool CheckMemberStorageByExternalCode(string externalCode)
        {
            return new MemberStorageBP().CheckMemberStorageByExternalCode(externalCode);
        }
        #endregion
    }
}
