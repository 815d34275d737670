/*
 * Business voucher for retail vouchers, reporting type code RE10 in module RE. Every finder (by
 * id, first, last, next, previous) loads the voucher and then runs
 * SyncReferenceHelper.SyncReferenceProperty on it, so referenced records are filled before it is
 * returned. Loading by id also decrypts the stored-value balance of the header member and of each
 * storage-line member. Creation is preceded by a voucher code check, and the persister the class
 * owns is released by Dispose.
 */
using System;
using Ufida.T.EAP.Domains;
using Ufida.T.BAP.BusinessApplication;
using Ufida.T.SM.VoucherSetting.DTO;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DR.Interface;
using Ufida.T.AA.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.RE.DTO;
using Ufida.T.RE.Interface;
using Ufida.T.BAP.BusinessApplication.Voucher;
using Ufida.T.EAP.Aop;
using Ufida.T.DR.Base;


namespace Ufida.T.RE.BE
{
    /// <summary>
    ///  零售单
    /// </summary>
	public class Retail : BusinessVoucherTemplate<RetailDTO>, IDisposable
    {
        #region 变量定义
        /// <summary>
        /// Owned by this instance and used by FindById(id, includeAssociation); it is disposed in
        /// Dispose, so a Retail should be disposed after use.
        /// </summary>
        NewDTOPersister dtoPersister = new NewDTOPersister();
        /// <summary>
        /// 单据类型编码
        /// </summary>
        public override string VoucherTypeCode
        {
            get { return "RE10"; }
        }

        public override string Module
        {
            get { return "RE"; }
        }
        #endregion

        #region 查询
        /// <summary>
        /// Loads one voucher by id through the persister, passing includeAssociation to the command
        /// and setting StandardLevel to 2; the cast yields null when the search returns null.
        /// </summary>
        public RetailDTO FindById(Object id, bool includeAssociation)
        {
            OqlCommand sc = new OqlCommand();
            sc.IncludeAssociation = includeAssociation;
            sc.StandardLevel = 2;
            return (RetailDTO)dtoPersister.SearchByID(new RetailDTO(), id, sc);
        }


        #endregion

        /// <summary>
        /// 根据id获取单据
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public override RetailDTO FindById(object id)
        {
            IMember memberService = ServiceFactory.getService<IMember>();
            // Loads without associations and relies on the reference sync to fill Member and the
            // storage lines' members; result is used below without a null check, so the id is
            // expected to match a voucher.
            RetailDTO result = this.FindById(id, false);
            SyncReferenceHelper.SyncReferenceProperty(result, null);
            //解密会员储值余额
            if (result.Member != null && !string.IsNullOrEmpty(result.Member.BalanceStorage))
            {
                // DecryptString runs twice on the same input. An empty decryption is stored as
                // "0", so a value that decrypts to "" becomes "0", while one that decrypts to
                // "35.00" is kept as it is.
                result.Member.BalanceStorage = memberService.DecryptString(result.Member.BalanceStorage) == string.Empty ? "0" : memberService.DecryptString(result.Member.BalanceStorage);
            }
            //解密充值分录会员储值余额
            foreach (RetailStorageDetailDTO storageDetail in result.RetailStorageDetails)
            {
                if (storageDetail.Member != null && !string.IsNullOrEmpty(storageDetail.Member.BalanceStorage))
                {
                    // Same rule per storage line; only members whose balance is non-empty are
                    // decrypted.
                    storageDetail.Member.BalanceStorage = memberService.DecryptString(storageDetail.Member.BalanceStorage) == string.Empty ? "0" : memberService.DecryptString(storageDetail.Member.BalanceStorage);
                }
            }
            return result;
        }

        /// <summary>
        /// 首张单据
        /// </summary>
        /// <param name="totalCount"></param>
        /// <param name="dto"></param>
        /// <param name="whereOql"></param>
        /// <param name="standandLevel"></param>
        /// <returns></returns>
        public override RetailDTO FindFirst(out int totalCount, RetailDTO dto, string whereOql, int standandLevel)
        {
            // The base finder sets totalCount; the same reference sync as in FindById follows, but
            // no balance is decrypted here.
            RetailDTO result = base.FindFirst(out totalCount, dto, whereOql, standandLevel);
            SyncReferenceHelper.SyncReferenceProperty(result, null);
            return result;
        }


        /// <summary>
        /// 最后一张单据
        /// </summary>
        /// <param name="totalCount"></param>
        /// <param name="dto"></param>
        /// <param name="whereOql"></param>
        /// <param name="standandLevel"></param>
        /// <returns></returns>
        public override RetailDTO FindLast(out int totalCount, RetailDTO dto, string whereOql, int standandLevel)
        {
            RetailDTO result = base.FindLast(out totalCount, dto, whereOql, standandLevel);
            SyncReferenceHelper.SyncReferenceProperty(result, null);
            return result;
        }

        /// <summary>
        /// 下一张单据
        /// </summary>
        /// <param name="totalCount"></param>
        /// <param name="dto"></param>
        /// <param name="currentIndex"></param>
        /// <param name="whereOql"></param>
        /// <param name="standandLevel"></param>
        /// <returns></returns>
        public override RetailDTO FindNext(out int totalCount, RetailDTO dto, out int currentIndex, string whereOql, int standandLevel)
        {
            // The base finder sets totalCount and currentIndex before the sync runs on the
            // returned voucher.
            RetailDTO result = base.FindNext(out totalCount, dto, out currentIndex, whereOql, standandLevel);
            //同步引用属性
            SyncReferenceHelper.SyncReferenceProperty(result, null);
            return result;
        }


        /// <summary>
        /// 上一张单据
        /// </summary>
        /// <param name="totalCount"></param>
        /// <param name="dto"></param>
        /// <param name="currentIndex"></param>
        /// <param name="whereOql"></param>
        /// <param name="standandLevel"></param>
        /// <returns></returns>
        public override RetailDTO FindPrevious(out int totalCount, RetailDTO dto, out int currentIndex, string whereOql, int standandLevel)
        {
            RetailDTO result = base.FindPrevious(out totalCount, dto, out currentIndex, whereOql, standandLevel);
            //同步引用属性
            SyncReferenceHelper.SyncReferenceProperty(result, null);
            return result;
        }

        /// <summary>
        /// 单据保存前检查单据号是否符合码表规则
        /// </summary>
        protected override void OnCreated()
        {
            // The code check runs before base.OnCreated, so a code that fails the RE_Retail rule
            // stops creation before the base logic runs; the fixed key DR_UA_00037 is passed along
            // with it.
            CommonFunctionHelper.CheckVoucherCode("RE_Retail", this.DTO.Code, string.Empty, "DR_UA_00037");
            base.OnCreated();
        }

        public void Dispose()
        {
            // Releases the persister created with this instance.
            this.dtoPersister.Dispose();
        }


    }
}
