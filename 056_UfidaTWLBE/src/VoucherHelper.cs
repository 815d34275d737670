/*
 * Static helpers for voucher codes and the logistics enable date. SetVoucherCode reads dynamic
 * fields from the DTO to choose one of three actions: issue a new auto code, roll back a skipped
 * number on delete, or check code concurrency. All three go through a voucher-type service held by
 * a lazily created shared instance. The date helpers read the WarehousingLogisticsWage account
 * setting and reject vouchers dated before that function was enabled.
 */
using System;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct;

using Ufida.T.SM.VoucherSetting.Interface;
using Ufida.T.SM.FunctionEnableSetting.Interface;
using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.WL.BE
{
    /// <summary>
    /// 单据帮助类代码
    /// </summary>
    public class VoucherHelper
    {
        #region  private field
        private IVoucherTypeService _voucherTypeSrv;
        #endregion


        #region
        // 请使用调用接口中service属性
        protected IVoucherTypeService voucherTypeSrv
        {
            get
            {
                // The service is resolved on first use and cached for the life of the instance.
                if (_voucherTypeSrv == null)
                {
                    _voucherTypeSrv = ServiceFactory.getService<IVoucherTypeService>();
                }
                return _voucherTypeSrv;
            }
        }

        private static VoucherHelper _help;
        protected static VoucherHelper Help
        {
            get
            {
                // Created on first access; every static method goes through this one instance and
                // its cached service.
                if (_help == null)
                {
                    _help = new VoucherHelper();
                }
                return _help;
            }
        }
        #endregion

        #region 给编码赋值
        public static void SetVoucherCode(string voucherCode, Ufida.T.EAP.Domains.DTO dto)
        {
            int id = int.MinValue;

            int.TryParse(Convert.ToString(dto.ID), out id);
            string eventName = Convert.ToString(dto.GetDynamicFieldValue("eventName"));
            string method = Convert.ToString(dto.GetDynamicFieldValue("Method"));
            // A Method of GetNewAutoCode takes priority over status: the changed property name is
            // stored under ChangedVoucherField before the new code is requested.
            if ("GetNewAutoCode".Equals(method))
            {
                string changePropertyName = Convert.ToString(dto.GetDynamicFieldValue("ChangePropertyName"));
                dto.SetDynamicFieldValue(ConstString.ChangedVoucherField, changePropertyName);
                dto.Code = Help.voucherTypeSrv.GetNewAutoCode(voucherCode, dto);
            }
            else
            {
                // Example: a New DTO whose eventName is OnCreated skips regeneration and falls
                // through to the concurrency check. A New DTO from any other event, such as a
                // copy, gets a fresh code.
                if (dto.Status == DTOStatus.New && !"OnCreated".Equals(eventName))//按钮新增事件单据复制情况
                {
                    dto.Code = Help.voucherTypeSrv.GetNewAutoCode(voucherCode, dto);
                }
                else
                {
                    if (dto.Status == DTOStatus.Deleted) //单据被删除时
                    {
                        Help.voucherTypeSrv.DoBreakNumberCode(voucherCode, dto); //跳号回退 
                    }
                    else
                    {
                        //编码并发性检查
                        Help.voucherTypeSrv.DoCodeConcurrent(voucherCode, dto);
                    }
                }
            }
        }

        public static void DoBreakNumberCode(string voucherCode, Ufida.T.EAP.Domains.DTO dto)
        {
            Help.voucherTypeSrv.DoBreakNumberCode(voucherCode, dto);
        }

        #region 获取物流功能启用日期

        public static DateTime GetSystemBeginDateTime()
        {
            IFunctionEnable _myservice = ServiceFactory.getService<IFunctionEnable>();
            AccInformationDTO accInformation = new AccInformationDTO();
            accInformation = _myservice.GetAccountInfo(string.Empty, "WarehousingLogisticsWage"); 
            // Only a Value of "1" yields the enable period's begin date; any other value gives
            // DateTime.MinValue.
            if(accInformation.Value=="1")
            {
                return accInformation.EnablePeriod.BeginDate;    
            }
            else
            {
                return DateTime.MinValue;    
            }       
        }
        
        public static void IsVoucherDateLessThanStartDate(DateTime VoucherDate)
        {
            DateTime startDate = GetSystemBeginDateTime();
            // When the function is not enabled the start is MinValue, so no date fails. An equal
            // date passes, because the test is strictly less-than.
            if (VoucherDate < startDate)
            {
                throw new Exception(string.Format("单据日期[{0}]早于功能启用日期[{1}]",TPDateTime.ToString(VoucherDate, default(TPDateTime.ToStringStyle)), TPDateTime.ToString(startDate, default(TPDateTime.ToStringStyle))));
            }
        }
        #endregion

        #endregion
    }
}
