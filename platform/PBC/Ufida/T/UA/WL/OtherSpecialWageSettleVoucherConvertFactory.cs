/*
 * Converts chosen source voucher detail rows into an other-wage settlement voucher. The caller
 * passes the voucher built so far, the source voucher type, the selected source detail ids and
 * extra parameters. GetInstance gives the same kind of compiler for every source type. That
 * compiler ignores the type, ids and parameters and returns previousDTO itself, so no source rows
 * are added.
 */
using System.Collections.Generic;
using Ufida.T.SM.VoucherSetting.DTO;
using Ufida.T.WL.DTO;

namespace Ufida.T.UA.WL
{
    /// <summary>其他工资核算单的源单带回（动态光标）</summary>
    public interface IOtherSpecialWageSettleVoucherConvertCompiler
    {
        LogisticsPieceWageSettleVoucherDTO ConvertFromSourceVoucherDetailIds(LogisticsPieceWageSettleVoucherDTO previousDTO, VoucherTypeDTO sourceVoucherType, IList<object> sourceDetailIds, Dictionary<string, object> parameters);
    }
}

namespace Ufida.T.UA.WL.OtherSpecialWageSettleVoucher.Convert
{
    /// <summary>
    /// 桩（plain stand-in）：各来源单据类型的光标编译器（动态生成的转换代码）不在此；
    /// 给出的编译器不带回任何源单行，交回原单据。
    /// </summary>
    public static class OtherSpecialWageSettleVoucherConvertFactory
    {
        public static IOtherSpecialWageSettleVoucherConvertCompiler GetInstance(VoucherTypeDTO sourceVoucherType)
        {
            // sourceVoucherType is not read, and each call creates a new compiler object.
            return new NoSourceCompiler();
        }

        private class NoSourceCompiler : IOtherSpecialWageSettleVoucherConvertCompiler
        {
            public LogisticsPieceWageSettleVoucherDTO ConvertFromSourceVoucherDetailIds(LogisticsPieceWageSettleVoucherDTO previousDTO, VoucherTypeDTO sourceVoucherType, IList<object> sourceDetailIds, Dictionary<string, object> parameters)
            {
                return previousDTO;
            }
        }
    }
}
