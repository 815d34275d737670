// Compiled into 030 (Ufida.T.PR.BP) alone: the types 030 calls that neither the repo nor platform/Core holds
// and that need a type of 050 (ITransferToSalesPromotion) or belong to 030's own namespace.
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Aop;
using Ufida.T.PR.DTO;
using Ufida.T.SM.VoucherSetting.DTO;

namespace Ufida.T.PR.BP
{
    /// <summary>StringHelper.SortString 的比较器：按字符串序（序数）排列。</summary>
    internal class Customer : IComparer<string>
    {
        public int Compare(string x, string y) { return string.CompareOrdinal(x, y); }
    }
}

namespace Ufida.T.UA.PR.Transfer
{
    /// <summary>转单成促销单的转换器：平台注册表里实现 ITransferToSalesPromotion 的类（来源单据类型不另分派）。</summary>
    internal static class SalesPromotionConvertFactory
    {
        public static ITransferToSalesPromotion GetInstance(VoucherTypeDTO sourceVoucherType)
        {
            return ServiceFactory.getService<ITransferToSalesPromotion>();
        }
    }
}
