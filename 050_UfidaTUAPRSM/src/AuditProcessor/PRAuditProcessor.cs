/*
 * Audit processor that fans out to sub-processors. The constructor gets them from UaUtil.SMUtil,
 * passing this class's full name and the instance. Operate runs the base handling first and then
 * each sub-processor in list order with the same voucher type and data status.
 */
using System.Collections.Generic;
using Ufida.T.BAP.Base.AuditProcess.Interface;
using Ufida.T.BAP.BusinessApplication.AuditProcess;
using Ufida.T.SM.VoucherSetting.DTO;

namespace Ufida.T.UA.PR.SM.AuditProcessor
{
    /// <summary>
    /// 促销单的审核设置改变后：各促销单的 PRAuditProcessorFor* 把审核相关的元数据登记到这里，再各自处理审核菜单
    /// </summary>
    public class PRAuditProcessor : AbstractAuditProcessor
    {
        public IList<object> list;

        public PRAuditProcessor()
        {
            list = UaUtil.SMUtil(this.GetType().FullName, this);
        }

        public override void Operate(VoucherTypeDTO voucherTypeDto, DataStatus dataStatus)
        {
            base.Operate(voucherTypeDto, dataStatus);
            foreach (object op in list)
            {
                (op as AbstractAuditProcessor).Operate(voucherTypeDto, dataStatus);
            }
        }
    }
}
