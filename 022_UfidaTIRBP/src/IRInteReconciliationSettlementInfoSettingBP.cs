/*
 * Business process for one user's settlement-info setting within a reconciliation scheme, generic
 * over the DTO type M. FindByCode finds a setting by code; FindSettleInfo finds it by scheme and
 * user. Both take the first match of type M and fill its settle style through a service, and
 * FindSettleInfo also fills the bank account. Save replaces the current user's setting for a
 * scheme: it deletes the existing rows, then stores the DTO stamped with user, times and scheme
 * ID. User name and ID are read from the business context when the instance is created.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;
using Ufida.T.SM.VoucherSetting.Interface;
using Ufida.T.SM.DTO.VoucherSetting;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.Aop;
using Ufida.T.BAP.BusinessApplication;
using Ufida.T.IR.BE;
using Ufida.T.IR.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.ARAP.DTO;
using Ufida.T.BAP.BusinessApplication.BusinessVoucher;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.ErrorInfo;

namespace Ufida.T.IR.BP
{
   
      public class IRInteReconciliationSettlementInfoSettingBP<M> : BusinessVoucherBpBase<IRInteReconciliationSettlementInfoSetting<M>, M>
        where M : IRInteReconciliationSettlementInfoSettingDTO, new()
    {
        private IVoucherTypeService voucherTypeService = ServiceFactory.getService<IVoucherTypeService>();
        private string userName = BusinessContext.Current.UserInfo.UserName;
        /// <summary>
        /// UserID is converted through its string form, so construction throws if that string is
        /// not an integer.
        /// </summary>
        private int userID = int.Parse((BusinessContext.Current.UserInfo.UserID).ToString());

        /// <summary>
        /// 根据单据编码查找结算信息
        /// </summary>
        /// <param name="voucherCode"></param>
        /// <returns></returns>
        public IRInteReconciliationSettlementInfoSettingDTO FindByCode(string voucherCode)
        {
            IRInteReconciliationSettlementInfoSettingDTO objResult = new IRInteReconciliationSettlementInfoSettingDTO();
            NewDTOPersister newDTOPersister = new NewDTOPersister();
            OqlCommand oqlCommand = new OqlCommand();

            // The code is embedded as a quoted literal; null becomes empty and single quotes are
            // doubled.
            oqlCommand.WhereOql = "Code='" + (voucherCode ?? string.Empty).Replace("'", "''") + "'";
            IList listToBalance = newDTOPersister.SearchTable(new M(), oqlCommand).getDTOs(objResult, 2);
            if (listToBalance != null && listToBalance.Count > 0)
            {
                // With no match, the blank DTO created above is returned. If the first match is
                // not an M, the cast yields null, the settle-style lookup is skipped and null is
                // returned.
                objResult = listToBalance[0] as M;
            }

            if (objResult != null)
            {
                //赋值给结算方式
                ISettleStyleService settleStyleService = ServiceFactory.getService<ISettleStyleService>();
                // The lookup runs even for the blank DTO when nothing matched, using whatever
                // IdSettleStyle it holds.
                objResult.SettleStyle = settleStyleService.FindById(objResult.IdSettleStyle);
            }

            return objResult;
        }

        /// <summary>
        /// 获取结算信息
        /// </summary>
        public IRInteReconciliationSettlementInfoSettingDTO FindSettleInfo(string schemeID, string userID)
        {
            IRInteReconciliationSettlementInfoSettingDTO objResult = new IRInteReconciliationSettlementInfoSettingDTO();
            NewDTOPersister newDTOPersister = new NewDTOPersister();
            OqlCommand oqlCommand = new OqlCommand();

            // Scheme ID and user ID are both compared as quoted strings, each with null turned
            // into empty and quotes doubled.
            oqlCommand.WhereOql = "SchemeID='" + (schemeID ?? string.Empty).Replace("'", "''") + "' and UserId = '" + (userID ?? string.Empty).Replace("'", "''") + "'";
            IList listToBalance = newDTOPersister.SearchTable(new M(), oqlCommand).getDTOs(objResult, 2);
            if (listToBalance != null && listToBalance.Count > 0)
            {
                objResult = listToBalance[0] as M;
            }

            if (objResult != null)
            {
                //赋值给结算方式
                ISettleStyleService settleStyleService = ServiceFactory.getService<ISettleStyleService>();
                objResult.SettleStyle = settleStyleService.FindById(objResult.IdSettleStyle);
            }

            if (objResult != null)
            {
                //赋值给结算账号
                IBankAccountService objBankAccountService = ServiceFactory.getService<IBankAccountService>();
                // Only FindSettleInfo resolves the bank account; FindByCode leaves it unset.
                objResult.BankAccount = objBankAccountService.FindById(objResult.IdBankAccount);
            }

            return objResult;

        }

        #region 保存多结算信息
        /// <summary>
        /// 保存多结算信息
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="schemeCode"></param>
        public IRInteReconciliationSettlementInfoSettingDTO Save(IRInteReconciliationSettlementInfoSettingDTO dto, string schemeCode)
        {
            NewDTOPersister newDTOPersister = new NewDTOPersister();
            // The scheme is looked up by code. An unknown code returns null before anything is
            // deleted or saved.
            IRReconciliationSchemeDTO irReconciliationSchemeDTO = new IRReconciliationScheme().FindByCode(schemeCode);
            if (irReconciliationSchemeDTO != null)
            {
                // Removes every existing row for this scheme and the current user, so the DTO
                // saved below takes their place. Both IDs are numeric and are written unquoted.
                string condition = " DELETE FROM " + ORM.getTableName(new IRInteReconciliationSettlementInfoSettingDTO())
               + " where SchemeID = " + irReconciliationSchemeDTO.ID.ToString() + " and UserId = " + userID.ToString() + "";
                DBSessionFactory.getDBSession().execute(condition);
            }
            else
            {
                return null;
            }
            dto.IsFirst = false;
            dto.UpdatedBy = userName;
            dto.Updated = DateTime.Now;
            dto.CreatedTime = DateTime.Now;
            // The owner is always the current context user, whatever UserId the caller passed in.
            dto.UserId = userID;
            if (irReconciliationSchemeDTO != null)
            {
                dto.SchemeID = int.Parse(irReconciliationSchemeDTO.ID.ToString());
            }
            else
            {
                dto.SchemeID = -1;
            }
            newDTOPersister.SaveMultilayer(dto);
            return dto;
        }
        #endregion


    }
}
