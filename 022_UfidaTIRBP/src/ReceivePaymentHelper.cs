/*
 * Turns the AR/AP documents picked on a sales document into detail lines for a receipt or payment.
 * It reads the comma-separated document ids stored in the "tcvouchers" dynamic field and keeps
 * only numeric ids. It then queries ARAP_Detail, grouping per detail line or per document
 * depending on the ARAP "CheckMode" account option that GetCancelStyle reads, and drops groups
 * with nothing left to settle. A first pass over the rows totals amounts per document, and a
 * second pass builds one detail DTO per row, numbered "0000", "0001" and so on.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ufida.T.ARAP.Interface;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.SM.VoucherSetting.DTO;
using Ufida.T.ARAP.DTO;
using Ufida.T.SA.DTO;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.BAP.BusinessApplication;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.FI;

namespace Ufida.T.IR.BP
{
    /// <summary>
    /// Holds no state; every member is static and gets its services from ServiceFactory on each
    /// call.
    /// </summary>
    public class ReceivePaymentHelper
    {
        /// <summary>
        /// 从应付应收产生收付款单明细
        /// </summary>
        /// <param name="dto">应收结算单/应收核销工具/应付结算单/应付核销工具</param>
        /// <param name="arapDTO">收付款单DTO</param>
        /// <param name="voucherType">收付款类型单</param>
        /// <returns></returns>
        public static IList<ArapReceivePaymentDetailDTO> ToReceivePaymentDetail(Ufida.T.EAP.Domains.DTO dto, ArapReceivePaymentDTO arapDTO, VoucherTypeDTO voucherType)
        {
            string voucherIds = string.Empty;
            // When the dynamic field is absent the method returns null rather than an empty list,
            // so callers must handle both.
            if (dto.DynamicPropertyKeys.Contains("tcvouchers"))
            {
                voucherIds = dto.GetDynamicFieldValue("tcvouchers").ToString(); //应收单id组
            }
            else
            {
                return null;
            }

            // 只保留数字id，防止拼接SQL注入
            voucherIds = string.Join(",", voucherIds.Split(',').Select(s => s.Trim()).Where(s => { long id; return long.TryParse(s, out id); }));

            // GetCancelStyle throws a BusinessException for any option value other than "0" or
            // "1", so this call can abort the whole build.
            bool isCancelDetail = ReceivePaymentHelper.GetCancelStyle() == "DetailCancel";

            // Stays empty here, so concatenating it into the WHERE clause adds nothing to the
            // filter.
            string strDetailId = string.Empty;

            IArapReceivePayment arapReceive = ServiceFactory.getService<IArapReceivePayment>();
            IList<ArapReceivePaymentDetailDTO> returnList = new List<ArapReceivePaymentDetailDTO>();

            DBSession dbSession = DBSessionFactory.getDBSession();

            // In detail mode the detail columns are GROUP BY keys, giving one row per detail line;
            // otherwise min() picks one detail id, code and name per group, merging detail lines
            // of a document. HAVING drops groups whose original amount minus original settled
            // amount sums to zero, e.g. 100 owed and 100 settled.
            string sql = @"SELECT VoucherCode,VoucherDate,VoucherID,ArrivalDate,isnull(Memo,'')Memo,
                                  " + (isCancelDetail ? "VoucherDetailID,DetailID,DetailCode,DetailName,IdDetailProject," :
                                        "min(VoucherDetailID) as VoucherDetailID,min(DetailID) as DetailID,min(DetailCode) as DetailCode,min(DetailName) as DetailName, min(IdDetailProject) as IdDetailProject,") +
                                  @"IdvoucherType,SourceOrderCode,SourceOrderID,IdsourceOrderType,
                                  IdnoSettlePartner,Iddepartment,Idproject,Idperson,Idcurrency,
                                  sum(OrigAmount) as OrigAmount,sum(Amount) as Amount,sum(OrigCashAmount) as OrigCashAmount,
                                  sum(CashAmount) as CashAmount,sum(origSaleAllowance) as origSaleAllowance,sum(SaleAllowance) as SaleAllowance,
                                  sum(origSettleAmount) as origSettleAmount,sum(settleAmount) as settleAmount 
                                  FROM ARAP_Detail where voucherID in(" + voucherIds + ")" + strDetailId + @" and idvouchertype=" + voucherType.ID + @" Group by VoucherCode,VoucherDate,VoucherID,ArrivalDate,isnull(Memo,''),
                                    IdvoucherType,SourceOrderCode,SourceOrderID,IdsourceOrderType,IdnoSettlePartner,Iddepartment,Idproject,Idperson,Idcurrency
                                    " + (isCancelDetail ? ",VoucherDetailID,DetailID,DetailCode,DetailName,IdDetailProject" : "")
                                      + " having sum(origamount-origsettleamount)<>0 ";

            UFTable tbl = dbSession.findTable(sql);

            // These totals are summed per document before any detail is built, and each
            // document's values are then copied onto its own lines.
            Dictionary<string, decimal?> voucherAmount = new Dictionary<string, decimal?>();   //凭证金额
            // Despite its name, this holds the local-currency total (Amount + CashAmount +
            // SaleAllowance), which is copied to VoucherAmount further down.
            Dictionary<string, decimal?> voucherSaleAllowance = new Dictionary<string, decimal?>();   //凭证金额
            Dictionary<string, decimal?> voucherNoSettleAmount = new Dictionary<string, decimal?>();   //凭证未核销金额

            #region 计算金额
            // First pass: totals must be complete for a document before any of its lines are
            // built. Groups removed by HAVING do not count towards these totals.
            foreach (DataRow row in tbl.DataTable.Rows)
            {
                string voucherKey = Convert.ToString(row["VoucherID"]);
                // All three dictionaries are seeded together, so they always share the same keys.
                if (!voucherAmount.ContainsKey(voucherKey))
                {
                    voucherAmount[voucherKey] = 0;
                    voucherSaleAllowance[voucherKey] = 0;
                    voucherNoSettleAmount[voucherKey] = 0;
                }
                // Example: a row with OrigAmount 100, OrigCashAmount 20 and OrigSaleAllowance 5
                // adds 125; a second row of 50, 0 and 0 for the same document brings the total to
                // 175. DBNull counts as 0.
                voucherAmount[voucherKey] = voucherAmount[voucherKey] + Convert.ToDecimal(row["OrigAmount"] == DBNull.Value ? 0 : row["OrigAmount"])
                                    + Convert.ToDecimal(row["OrigCashAmount"] == DBNull.Value ? 0 : row["OrigCashAmount"])
                                    + Convert.ToDecimal(row["OrigSaleAllowance"] == DBNull.Value ? 0 : row["OrigSaleAllowance"]);
                voucherSaleAllowance[voucherKey] = voucherSaleAllowance[voucherKey] + Convert.ToDecimal(row["Amount"] == DBNull.Value ? 0 : row["Amount"])
                                    + Convert.ToDecimal(row["CashAmount"] == DBNull.Value ? 0 : row["CashAmount"])
                                    + Convert.ToDecimal(row["SaleAllowance"] == DBNull.Value ? 0 : row["SaleAllowance"]);
                // Unsettled total = original amount - original settled amount + original
                // allowance, e.g. 100 - 30 + 5 = 75.
                voucherNoSettleAmount[voucherKey] = voucherNoSettleAmount[voucherKey] + Convert.ToDecimal(row["OrigAmount"] == DBNull.Value ? 0 : row["OrigAmount"])
                                    - Convert.ToDecimal(row["origSettleAmount"] == DBNull.Value ? 0 : row["origSettleAmount"])
                                    + Convert.ToDecimal(row["OrigSaleAllowance"] == DBNull.Value ? 0 : row["OrigSaleAllowance"]);
            }
            #endregion

            // 一条单据体
            int i = 0;
            // Second pass over the same rows in the same order, so the line numbers follow the
            // query's row order.
            foreach (DataRow row in tbl.DataTable.Rows)
            {
                // Each line comes from the receive/payment service and is linked to the header
                // through its ID.
                ArapReceivePaymentDetailDTO detailDTO = arapReceive.GetInstanceDetail();  // 创建收款单单据体
                detailDTO.IdarapReceivePaymentDTO = arapDTO.ID;   //收付款单主档为收付款档DTO的id
                detailDTO.VoucherCode = row["VoucherCode"].ToString();
                detailDTO.VoucherDate = TPDateTime.DBToDateTime(row["VoucherDate"]);
                // Id columns are assigned as raw objects, so their database type passes through
                // without conversion.
                detailDTO.VoucherDetailID = row["VoucherDetailID"];
                detailDTO.VoucherID = row["VoucherID"];
                detailDTO.ArrivalDate = TPDateTime.DBToDateTime(row["ArrivalDate"]);
                detailDTO.DetailID = row["DetailID"];
                detailDTO.DetailCode = Convert.ToString(row["DetailCode"]);
                detailDTO.DetailName = Convert.ToString(row["DetailName"]);
                detailDTO.IdvoucherType = row["IdvoucherType"];

                //销售订单
                if (row["SourceOrderCode"] != DBNull.Value)
                {
                    // When the column is DBNull, SourceOrderCode keeps whatever value
                    // GetInstanceDetail gave it.
                    detailDTO.SourceOrderCode = Convert.ToString(row["SourceOrderCode"]);
                }
                detailDTO.SourceOrderID = (row["SourceOrderID"] == DBNull.Value) ? null : row["SourceOrderID"];
                detailDTO.IdsourceOrderType = (row["IdsourceOrderType"] == DBNull.Value) ? null : row["IdsourceOrderType"];
                detailDTO.IdnoSettlePartner = (row["IdnoSettlePartner"] == DBNull.Value) ? null : row["IdnoSettlePartner"];
                detailDTO.Iddepartment = (row["Iddepartment"] == DBNull.Value) ? null : row["Iddepartment"];
                detailDTO.Idproject = (row["Idproject"] == DBNull.Value) ? null : row["Idproject"];
                detailDTO.IdDetailProject = (row["IdDetailProject"] == DBNull.Value) ? null : row["IdDetailProject"];
                if (row["Memo"] != DBNull.Value)
                    detailDTO.SourceVoucherMemo = Convert.ToString(row["Memo"]);
                detailDTO.Idperson = (row["Idperson"] == DBNull.Value) ? null : row["Idperson"];
                detailDTO.Idcurrency = (row["Idcurrency"] == DBNull.Value) ? null : row["Idcurrency"];
                // The exchange rate comes from the header, not the row, so every line gets the
                // same rate, or 0 when the header has none.
                detailDTO.ExchangeRate = Convert.ToDecimal((arapDTO.GetFieldValue("ExchangeRate")) ?? 0);
                detailDTO.OrigAmount = Convert.ToDecimal(row["OrigAmount"] == DBNull.Value ? 0 : row["OrigAmount"])
                                        + Convert.ToDecimal(row["OrigCashAmount"] == DBNull.Value ? 0 : row["OrigCashAmount"])
                                        + Convert.ToDecimal(row["OrigSaleAllowance"] == DBNull.Value ? 0 : row["OrigSaleAllowance"]);

                // In the query, Amount is sum(Amount), so this local amount is built from the
                // local amount plus the local cash and allowance columns.
                detailDTO.Amount = Convert.ToDecimal(row["Amount"] == DBNull.Value ? 0 : row["Amount"])
                                        + Convert.ToDecimal(row["CashAmount"] == DBNull.Value ? 0 : row["CashAmount"])
                                        + Convert.ToDecimal(row["SaleAllowance"] == DBNull.Value ? 0 : row["SaleAllowance"]);

                // Unlike the per-document unsettled total, this per-line value does not add the
                // allowance.
                detailDTO.OrigNoSettleAmount = Convert.ToDecimal(row["OrigAmount"] == DBNull.Value ? 0 : row["OrigAmount"])
                                        - Convert.ToDecimal(row["origSettleAmount"] == DBNull.Value ? 0 : row["origSettleAmount"]);
                //增折扣回写字段
                if (dto is SaleDeliveryDTO || dto is SaleInvoiceDTO)
                {
                    // The allowance fields are filled only when the source DTO is a sales delivery
                    // or a sales invoice; for other sources they keep their defaults.
                    detailDTO.OrigAllowancesAmount = Convert.ToDecimal(row["OrigSaleAllowance"] == DBNull.Value ? 0 : row["OrigSaleAllowance"]);
                    detailDTO.AllowancesAmount = Convert.ToDecimal(row["SaleAllowance"] == DBNull.Value ? 0 : row["SaleAllowance"]);
                }
                //赋值金额信息
                detailDTO.OrigVoucherAmount = voucherAmount[Convert.ToString(row["VoucherID"])];
                // These lookups cannot miss, because the first pass created a key for every
                // VoucherID in the same table.
                detailDTO.VoucherAmount = voucherSaleAllowance[Convert.ToString(row["VoucherID"])];
                detailDTO.OrigVoucherNoSettleAmount = voucherNoSettleAmount[Convert.ToString(row["VoucherID"])];
                //设置行号
                detailDTO.Code = i.ToString("D4");
                i++;
                returnList.Add(detailDTO);
            }
            // An empty list is returned when the query finds no unsettled rows.
            return returnList;
        }

        /// <summary>
        /// 获取核销选项
        /// 凭证核销：APARAPAccOption.CheckModeVoucher = "0";
        /// 明细核销：APARAPAccOption.CheckModeDetail = "1";
        /// </summary>
        /// <returns></returns>
        public static string GetCancelStyle()
        {
            // Reads the "CheckMode" option of the ARAP module for the current account.
            AccInformationDTO accInfor = ServiceFactory.getService<IAccountOptionService>().GetAccountInfo("ARAP", "CheckMode");
            // "0" maps to document-level settlement and "1" to detail-level settlement;
            // ToReceivePaymentDetail compares the result with "DetailCancel".
            if (accInfor.Value == "0")
            {
                // 凭证核销
                return "VoucherCancel";
            }
            else if (accInfor.Value == "1")
            {
                // 明细核销
                return "DetailCancel";
            }
            else
            {
                // 应该没可能跑这个里了
                throw new BusinessException("ARAP_UA_00010");
            }
        }


        /// <summary>
        /// 凭证类型
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public static VoucherTypeDTO GetVoucherType(string code)
        {
            // Delegates to FIUtils.GetVoucherTypeExt and returns its result unchanged.
            return FIUtils.GetVoucherTypeExt(code);
        }
    }
}
