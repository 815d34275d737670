using System;
using Ufida.T.BAP.BusinessApplication.BusinessVoucher;
using Ufida.T.EAP.Data;
using Ufida.T.WA.DTO;

namespace Ufida.T.WA.Interface
{
    /// <summary>薪资管理选项</summary>
    public interface IWAOption
    {
        string GetAccInfo(string sysId, string name);
        DateTime GetSystemBeginDateTime();
    }

    /// <summary>薪资结算单（055 WagesSettleVoucherService）</summary>
    public interface IWagesSettleVoucher : IBusinessVoucherService<WagesSettleVoucherDTO>
    {
        WagesSettleVoucherDTO FindLastedWagesSettleVoucher(string idWagesType);
        WagesSettleVoucherDTO CopyPreviewWagesSettleVoucher(string idWagesType, string wagesPeriod);
        string DoHaveVoucher(string strWagesPeriod, string stridWagesType);
        string GetVoucherCodeByWagesPeriod(string wagesPeriod, string oldCode, string voucherID);
        UFTable FindVoucherHeadTable(string selectFields, string whereOql);
        string ReCalculate(string voucherID);
        WagesSettleVoucherDTO GiveOut(WagesSettleVoucherDTO dto);
        WagesSettleVoucherDTO UnGiveOut(WagesSettleVoucherDTO dto);
        string GetWageSpecialADType();
    }

    /// <summary>期初工资（055 InitialWageService）</summary>
    public interface IInitialWage : IBusinessVoucherService<InitialWageHeadDTO>
    {
        void Save(InitialWageHeadDTO dto);
        InitialWageHeadDTO FindByIdWithOutDetail(object id);
        UFTable GetInitialWage(int currentIdex, int pazeSize, string whereSql, string selectField, string aggregateFields, out int totalCount, out int totalPage);
        bool ExistBackVoucher();
    }

    /// <summary>税率表（055 TaxRateService）</summary>
    public interface ITaxRate : IBusinessVoucherService<TaxRateDTO>
    {
        void SetDefaultTaxRate(CloudTaxRateDTO cloudTax);
    }

    /// <summary>微信/移动端工资条（055 MBWeiXinService）</summary>
    public interface IMBWeiXinService
    {
        object GetWageIsNeedPwd();
        MbWinXinResponseEntity GetWXShowPageType();
        MbWinXinResponseEntity GetUsableYear();
        MbWinXinResponseEntity ModifyWagePwd(string Param);
        MbWinXinResponseEntity CheckWagePwd(string Param);
        MbWinXinResponseEntity SetWageQueryConfig(string Param);
        MbWinXinResponseEntity SetWagePwd(string Param);
        MbWinXinResponseEntity QueryWageAbstract(string Param);
        MbWinXinResponseEntity QueryWageDetail(string Param);
        MbWinXinResponseEntity QueryWageAllDetail(string Param);
        MbWinXinResponseEntity SenMobileCode(string Param);
        MbWinXinResponseEntity VerifyMobileCode(string Param);
    }
}
