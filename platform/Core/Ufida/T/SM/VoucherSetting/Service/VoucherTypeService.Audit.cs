/*
 * Changes whether a voucher type needs audit. The dispatcher sees the updated DTO first, and the
 * flag column is written only after Operate returns.
 */
using System.Data.SqlClient;
using Ufida.T.BAP.Base.AuditProcess.Interface;
using Ufida.T.BAP.BusinessApplication.AuditProcess;
using Ufida.T.EAP.Dal;
using Ufida.T.SM.VoucherSetting.DTO;

namespace Ufida.T.SM.VoucherSetting.Service
{
    public partial class VoucherTypeService
    {
        /// <summary>审核设置改变：审核设置的处理（插件）校验并处理（开：auditted，关：UnSubmit），有一个拒绝就不保存；通过后写 SM_VoucherType.IsNeedAudit</summary>
        public void SetIsNeedAudit(string code, bool value)
        {
            int count;
            // Single quotes are doubled so the code stays inside one N'' literal in the where
            // text.
            VoucherTypeDTO dto = FindFirst(out count, new VoucherTypeDTO(), " code=N'" + code.Replace("'", "''") + "'", 0);
            dto.Code = code;
            dto.IsNeedAudit = value;
            // If Operate throws, the update below is skipped and IsNeedAudit keeps its old value.
            AuditProcessDispatcher.Operate(dto, value ? DataStatus.auditted : DataStatus.UnSubmit);
            DBSessionFactory.getDBSession().executeNonQuery("update SM_VoucherType set IsNeedAudit=@value where code=@code", new SqlParameter("@value", value ? 1 : 0), new SqlParameter("@code", code));
        }
    }
}
