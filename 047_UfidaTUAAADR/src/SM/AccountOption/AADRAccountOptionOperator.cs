/*
 * Two operators that, when constructed with another AbstractOperator, append store field paths to
 * that operator's visibility lists. One registers the marketing-organization fields for the
 * voucher property, round-store detail, column set and list filter; the other registers the
 * check-address fields. Entries go onto the passed-in operator, not onto the new instance, so its
 * lists must already exist. Each construction appends again without checking for duplicates.
 */
using Ufida.T.BAP.Base.AccountOption;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.CommonInterface;
using Ufida.T.AA.Interface;
using Ufida.T.EAP.DBLayer;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Portal.Interface;
using Ufida.T.SM.DTO;
using Ufida.T.AA.DR.DocService;
using Ufida.T.AA.DR.Common;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.BAP.Base.SM.Enum;
using Ufida.T.BAP.BusinessApplication.SM;
using Ufida.T.EAP.CommonInterface.BDOC;
using Ufida.T.SM.CommonInterface.BDOC;
using Ufida.T.EAP.DTO;
using Ufida.T.EAP.Domains;
using Ufida.T.DR.Base;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.AA.DR.Interface;
using Ufida.T.BAP.BusinessApplication.Validator;
using Ufida.T.EAP.Dal;
using Ufida.T.BAP.BusinessApplication.SMBase;

namespace Ufida.T.UA.AA.DR.SM.AccountOption {
    /// <summary>
    /// 零售基础档案账套选项操作器
    /// </summary>
    public class AADRMarketingOrganOperatorForStore: AbstractOperator {
        public AADRMarketingOrganOperatorForStore(AbstractOperator o)
        {
            // Each string follows a view or type name, a colon, and then a property path. The same
            // field is registered for every list it appears in.
            o.VouchersAndPropertyByVisibility.Add("Store:MarketingOrgan");
            o.VoucherDetailsPropertyByVisibility.Add("Store:RoundStoreDetails:RoundStore_MarketingOrgan");
            o.ColumnSetSolutionsAndColumnByVisibity.Add("StoreDTO:MarketingOrgan.Name");
            o.FilterConditionVisibilityByFieldName.Add("StoreList:StoreDTO.MarketingOrgan.ID");
        }
    }

    public class AADRUseRunShopOperatorForStore: AbstractOperator
    {
        public AADRUseRunShopOperatorForStore(AbstractOperator o)
        {
            // There is no detail-property entry here, unlike the marketing-organization operator.
            o.VouchersAndPropertyByVisibility.Add("Store:CheckAddress");
            o.ColumnSetSolutionsAndColumnByVisibity.Add("StoreDTO:CheckAddress");
            o.FilterConditionVisibilityByFieldName.Add("StoreList:StoreDTO.CheckAddress");
        }
    }
}
