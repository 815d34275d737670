/*
 * Plugins that react to a voucher type's audit setting. Each AbstractAuditProcessor whose Validate
 * returns true applies its recorded metadata, using IsNeedAudit as the setting and keeping only
 * the string items prefixed with the voucher type code.
 */
using Ufida.T.BAP.Base.AuditProcess.Interface;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.Runtime;
using Ufida.T.SM.VoucherSetting.DTO;

namespace Ufida.T.BAP.BusinessApplication.AuditProcess
{
    /// <summary>单据类型审核设置改变后的处理：登记的元数据按是否需要审核应用</summary>
    public abstract class AbstractAuditProcessor : BaseOperator
    {
        public virtual void Operate(VoucherTypeDTO voucherTypeDto, DataStatus dataStatus)
        {
            // A null DTO applies nothing; with code "A01", only string items that start with
            // "A01:" pass.
            if (voucherTypeDto != null) Apply(voucherTypeDto.IsNeedAudit, voucherTypeDto.Code);
        }

        public virtual bool Validate(VoucherTypeDTO voucherTypeDto, DataStatus dataStatus)
        {
            // By default every processor runs; a subclass overrides this to opt out.
            return true;
        }
    }

    /// <summary>单据类型审核设置改变后：每个通过 Validate 的处理 Operate</summary>
    public static class AuditProcessDispatcher
    {
        public static void Operate(VoucherTypeDTO voucherTypeDto, DataStatus dataStatus)
        {
            foreach (AbstractAuditProcessor p in Plugins.Of<AbstractAuditProcessor>())
                if (p.Validate(voucherTypeDto, dataStatus)) p.Operate(voucherTypeDto, dataStatus);
        }
    }
}
