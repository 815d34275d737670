/*
 * Creates an IRInteReconciliationForGetDtosBP and tags it "Tc" or "Opp" according to the voucher
 * name. Built-in business vouchers map to "Tc" and "BankAccountStatement" maps to "Opp". Any other
 * name is accepted as "Opp" only if the database lists it among configured voucher types;
 * otherwise a BusinessException is thrown. The caller must still call SetConfigObj on the returned
 * object before GetVoucherDtos, because that method reads the config without a null check.
 */
using System;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;
using Ufida.T.SM.VoucherSetting.Interface;
using Ufida.T.SM.DTO.VoucherSetting;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.Aop;
using Ufida.T.BAP.BusinessApplication;
using Ufida.T.IR.DTO;
using Ufida.T.IR.BE;
using Ufida.T.BAP.BusinessApplication.BusinessVoucher;
using Ufida.T.BAP.BusinessApplication.Entity;
using System.Data;
using Ufida.T.EAP.Query.Interface;

namespace Ufida.T.IR.BP
{
    /// <summary>
    /// 往来对账获取对账单子表Dto的工厂
    /// </summary>
    public class IRInteReconciliationFactory
    {
        /// <summary>
        /// 往来对账获取对账单子表Dto的工厂
        /// </summary>
        /// <param name="VoucherName"></param>
        /// <returns></returns>
        public static IRInteReconciliationForGetDtosBP GetInatnce(string VoucherName)
        {
            IRInteReconciliationForGetDtosBP objIRInteReconciliationForGetDtosBP = new IRInteReconciliationForGetDtosBP();
            switch (VoucherName)
            {
                //tc的单据类型
                case "ArapReceiveVoucher":
                case "ArapPaymentVoucher":
                case "SaleDelivery":
                case "SaleDispatchVoucher":
                case "ExpenseVoucher":
                case "PuArrival":
                case "PurchaseReceiveVoucher":
                    objIRInteReconciliationForGetDtosBP.SetTcOppVoucherFlag("Tc");
                    return objIRInteReconciliationForGetDtosBP;
                // Invoices receive the same "Tc" flag as the group above, so moving them into that
                // group would not change the result.
                case "SaleInvoice":
                case "PurchaseInvoice":
                    objIRInteReconciliationForGetDtosBP.SetTcOppVoucherFlag("Tc");
                    return objIRInteReconciliationForGetDtosBP;
                //opp的单据类型
                //现金银行日记账
                case "BankAccountStatement":
                    objIRInteReconciliationForGetDtosBP.SetTcOppVoucherFlag("Opp");
                    return objIRInteReconciliationForGetDtosBP;
                default:
                    // Joins the development voucher config to the voucher type table on menu code.
                    // Null becomes an empty string and single quotes are doubled, so a name like
                    // O'Brien is sent as 'O''Brien'.
                    string sql = "select B.VoucherName from EAP_DevVchConfig A INNER JOIN dbo.SM_VoucherType B ON A.MenuCode = B.code WHERE b.VoucherName = '" + (VoucherName ?? string.Empty).Replace("'", "''") + "'";
                    DataTable dt = DBSessionFactory.getDBSession().findTable(sql).DataTable;
                    // One or more matching rows marks the name as a configured voucher. Zero rows,
                    // which includes a null or empty name, falls to the exception.
                    if (dt.Rows.Count > 0)//判断是否是配置的单据
                    {
                        //配置的单据
                        objIRInteReconciliationForGetDtosBP.SetTcOppVoucherFlag("Opp");
                        return objIRInteReconciliationForGetDtosBP;
                    }
                    else
                    {
                        throw new EAP.ErrorInfo.BusinessException();
                    }
            }
        }
    }
}
