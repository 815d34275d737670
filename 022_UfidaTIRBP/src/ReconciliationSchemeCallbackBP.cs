/*
 * Keeps the confirmation columns of IR_Reconciliation_Callback in line with what happens to a
 * target voucher. Each method matches rows by ToVoucher name and ToVoucherID. Confirming stamps
 * status, user and time; unconfirming sets those four columns to null; deleting removes the rows.
 * Text arguments have null turned into empty and single quotes doubled before they are formatted
 * into the SQL.
 */
using System;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.Dal;

namespace Ufida.T.IR.BP
{
    public class ReconciliationSchemeCallbackBP
    {
        /// <summary>
        /// 确认－根据单据找到对应的回写行并至已确认
        /// </summary>
        /// <param name="voucherName"></param>
        /// <param name="voucherID"></param>
        public void CallbackForAudit(string voucherName, string voucherID)
        {
            // The confirmer's ID and name come from the current business context user.
            EAP.DataStruct.Context.UserInfo userInfo = BusinessContext.Current.UserInfo;
            string updateSql = string.Format(
                @"update
	                                                IR_Reconciliation_Callback
                                                set
	                                                confirmStatus={0},
	                                                ConfirmerId={1},
	                                                Confirmer='{2}',
	                                                ConfirmTime='{3}'
                                                where
	                                                ToVoucher='{4}'
	                                                and ToVoucherID='{5}'"
                , "57079",
                userInfo.UserID, (userInfo.UserName ?? string.Empty).Replace("'", "''"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                (voucherName ?? string.Empty).Replace("'", "''"), (voucherID ?? string.Empty).Replace("'", "''"));
            // Every row for the voucher is updated. When none match, nothing changes and no error
            // is raised.
            DBSessionFactory.getDBSession().executeNonQuery(updateSql);
        }
        /// <summary>
        /// 取消确认－根据单据找到对应的回写行并清除确认状态
        /// </summary>
        /// <param name="voucherName"></param>
        /// <param name="voucherID"></param>
        public void CallbackForUnAudit(string voucherName, string voucherID)
        {
            // All four confirmation columns are cleared together, so the row returns to its
            // unconfirmed state.
            string updateSql = string.Format(
                @"update
	                                                IR_Reconciliation_Callback
                                                set
	                                                confirmStatus=null,
	                                                ConfirmerId=null,
	                                                Confirmer=null,
	                                                ConfirmTime=null
                                                where
	                                                ToVoucher='{0}'
	                                                and ToVoucherID='{1}'"
                , (voucherName ?? string.Empty).Replace("'", "''"), (voucherID ?? string.Empty).Replace("'", "''"));
            DBSessionFactory.getDBSession().executeNonQuery(updateSql);
        }
        /// <summary>
        /// 删除－根据单据在回写表找到对应的回写行并删除
        /// </summary>
        /// <param name="voucherName"></param>
        /// <param name="voucherID"></param>
        public void CallbackForDelete(string voucherName, string voucherID)
        {
            // Deletes every callback row for this voucher name and ID, whatever its confirmation
            // state.
            string updateSql = string.Format(
                @"delete
	                                                IR_Reconciliation_Callback
                                                where
	                                                ToVoucher='{0}'
	                                                and ToVoucherID='{1}'"
                , (voucherName ?? string.Empty).Replace("'", "''"), (voucherID ?? string.Empty).Replace("'", "''"));
            DBSessionFactory.getDBSession().executeNonQuery(updateSql);
        }
    }
}
