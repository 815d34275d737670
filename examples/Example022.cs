/*
 * Uses the data folder and account UFTData_1 to insert one reconciliation callback row linking
 * statement "11" to the given voucher. It then runs the audit, unaudit and delete callbacks in
 * that order. After each one it prints the row count, the maximum confirmStatus and the Confirmer
 * for that voucher id.
 */
using System;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.IR.BP;

namespace Ufida.T.Examples
{
    /// <summary>022: write-back when a generated voucher is audited, unaudited, deleted (J060). Input: data folder, voucher name, voucher id.</summary>
    public static class Example022
    {
        public static void Run(string[] input)
        {
            DBSessionFactory.UseDataFolder(input[0]);
            TPContext.Current.SetUser(new UserInfo { UserID = "1", UserName = "demo", DataSource = "UFTData_1" });
            DBSession db = DBSessionFactory.getDBSession();
            db.executeNonQuery("insert into IR_Reconciliation_Callback(SchemeID,FromVoucher,FromVoucherID,ToVoucher,ToVoucherID,produceState) values(1,'BankAccountStatement','11',@v,@id,57346)",
                new System.Data.SqlClient.SqlParameter("@v", input[1]), new System.Data.SqlClient.SqlParameter("@id", input[2]));
            ReconciliationSchemeCallbackBP bp = new ReconciliationSchemeCallbackBP();
            // show filters only on ToVoucherID, so rows left by earlier runs with the same id are
            // counted too.
            Action show = () =>
            {
                object[] r = db.findTable("select count(*), max(confirmStatus), max(Confirmer) from IR_Reconciliation_Callback where ToVoucherID=@id", new System.Data.SqlClient.SqlParameter("@id", input[2])).DataTable.Rows[0].ItemArray;
                Console.WriteLine("rows " + r[0] + ", confirmStatus " + r[1] + ", confirmer " + r[2]);
            };
            // The order matters: unaudit and delete each see the state the previous callback left
            // behind.
            bp.CallbackForAudit(input[1], input[2]); Console.Write("after audit: "); show();
            bp.CallbackForUnAudit(input[1], input[2]); Console.Write("after unaudit: "); show();
            bp.CallbackForDelete(input[1], input[2]); Console.Write("after delete: "); show();
        }
    }
}
