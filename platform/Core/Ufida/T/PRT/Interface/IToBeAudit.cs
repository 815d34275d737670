namespace Ufida.T.PRT.Interface
{
    /// <summary>A voucher module's answer to the to-do list (vouchers waiting for audit).</summary>
    public interface IToBeAudit
    {
        ToBeAuditResult Execute(ToBeAuditQuery c);
    }

    /// <summary>A voucher module's answer to the voucher query.</summary>
    public interface IVoucherQuery
    {
        VoucherQueryResult Execute(VoucherQueryContext c);
    }
}
