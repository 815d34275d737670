/*
 * Builds a logistics delivery voucher from deliver tool data rows. ConvertDeliveryFromDeliverTool
 * fills the head from the head row first. It then, for each detail row, either creates a new
 * detail or reuses an existing one in mark-delivery mode, fills it with ConvertDetail, and records
 * tool detail ids and distinct source vouchers as dynamic fields on the delivery. Both converters
 * copy only the columns named in the two property lists: timestamps become hex, pay and express
 * types become enum items, and everything else becomes a string. Both also read the delivery's
 * dynamic field SCM.Base.SCMEnum.TargetLogisticsStatus, which this class never sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.EAP.Dal;
using System.Data.SqlClient;
using System.Data;
using System.Collections;

using Ufida.T.LM.DTO;
using Ufida.T.SM.DTO;
using Ufida.T.SCM.Base;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Interface;
using Ufida.T.SCM.BusinessApplication.Utils;

namespace Ufida.T.UA.LM
{
    public class FromDeliverToolToLMDelivery
    {        
        #region 属性

        /// <summary>
        /// Head columns copied by ConvertHead, in this order; each get builds a new list. Every
        /// name must exist as a column in the head row, because DataRow's string indexer throws for
        /// an unknown column.
        /// </summary>
        private List<String> ConvertHeadProperties
        {
            get
            {
                return new List<String>(new string[] {
                                  "IdCustomer"
                                , "TransDocNo"
                                , "IdLogisticsNetwork"
                                , "IdWarehouse"
                                , "IsMarkDelivery"
                                , "Memo"
                                , "IdCountry"
                                , "IdProvince"
                                , "IdCity"
                                , "IdDistrict"
                                , "ConsignAdress"
                                , "PostCode"
                                , "ConsigneeName"
                                , "ConsigneePhone"
                                , "TransVehicleInfo"
                                , "TransDriverName"
                                , "TransDriverPhone"
                                , "LogisticsFee"
                                , "LogisticsSettlementModes"
                                , "IdSourceVoucherType"
                                , "SourceVoucherCode"
                                , "SourceVoucherId"
                                , "SourceVoucherTs"
                                , "SourceVoucherDate"
                                , "PickVoucherCode"
                                , "PayType"
                                , "ExpressType"
                                , "SFValueAddTypeStr"
                                , "AgencyAmount"
                                , "RealAgencyAmount"
                });
            }
        }

        /// <summary>
        /// Detail columns copied by ConvertDetail. As with the head list, each name must be a
        /// column of the detail row, and a new list is built on each access.
        /// </summary>
        private List<String> ConvertDetailProperties
        {
            get
            {
                return new List<String>(new string[] {
                                  "IdInventory"
                                , "Quantity"
                                , "Quantity2"
                                , "IdUnit"
                                , "IdUnit2"
                                , "IdWarehouse"
                                , "IdInventoryLocation"
                                , "Batch"
                                , "freeItem0"
                                , "freeItem1"
                                , "freeItem2"
                                , "freeItem3"
                                , "freeItem4"
                                , "freeItem5"
                                , "freeItem6"
                                , "freeItem7"
                                , "freeItem8"
                                , "freeItem9"
                                , "IdSourceVoucherType"
                                , "sourceVoucherCode"
                                , "sourceVoucherId"
                                , "SourceVoucherTs"
                                , "SourceVoucherDate"
                                , "sourceVoucherDetailId"
                                , "SourceVoucherDetailTs"
                                , "IdSourceVoucherType"
                                , "TaxPrice"
                                , "TaxAmount"
                                , "DiscountPrice"
                                , "DiscountAmount"
                                , "OrigTaxPrice"          //原币
                                , "OrigTaxAmount"
                                , "OrigDiscountPrice"
                                , "OrigDiscountAmount"
                                , "ConsigneeName"
                                , "IdCountry"
                                , "IdProvince"
                                , "IdCity"
                                , "IdDistrict"
                                , "ConsignAdress"
                                , "PostCode"
                                , "ConsigneePhone"
                                , "IdLogisticsNetwork"
                                , "TransDocNo"
                                , "TransDriverName"
                                , "TransDriverPhone"
                                , "TransVehicleInfo"
                                , "LogisticsSettlementModes"
                                , "LogisticsFee"
                                , "Memo"
                                , "LogisticsStatus"
                                , "PayType"
                                , "ExpressType"
                                , "SFValueAddTypeStr"
                                , "AgencyAmount"
                                , "RealAgencyAmount"
                });
            }
        }

        #endregion 属性

        #region 转单

        public void ConvertHead(DeliverToolDTO deliverToolDTO, DeliveryDTO deliveryDTO)
        {
        }

        public void ConvertDetail(DeliverToolDetailDTO sourceDetailDTO, DeliveryDetailDTO deliveryDetailDTO)
        {
        }

        /// <summary>
        /// 转换为物流安排单
        /// </summary>
        /// <param name="rowHead"></param>
        /// <param name="rowDetail"></param>
        /// <param name="deliveryDTO"></param>
        public void ConvertDeliveryFromDeliverTool(DataRow rowHead, IList<DataRow> rowDetail, DeliveryDTO deliveryDTO, IDictionary<object, DeliveryDetailDTO> deliveryDetailIDToMarkDeliveryDetail = null)
        {
            // The head is converted first so that IsMarkDelivery is already set when each detail
            // copies it below.
            ConvertHead(rowHead, deliveryDTO);
            IList<string> listDetailToolId = new List<string>();
            IList<String> sourceVoucherIdList = new List<String>();
            IList<string> sourcevoucherCodeList = new List<String>();
            int rowindex = 0;
            foreach (DataRow item in rowDetail)
            {
                // A fresh DTO is created for every row, even in mark mode, where the mapped detail
                // then replaces it.
                DeliveryDetailDTO deliveryDetailDTO = new DeliveryDetailDTO();
                // Without a map, every row becomes a new detail appended to the delivery. With a
                // map, the row's IdDeliveryDetailDTO value picks an existing detail, which is
                // marked Modified and not appended again. A key missing from the map throws
                // KeyNotFoundException.
                if (deliveryDetailIDToMarkDeliveryDetail == null)
                {
                    //普通转换
                    deliveryDetailDTO.Status = DTOStatus.New;
                    deliveryDTO.DeliveryDetailDTOs.Add(deliveryDetailDTO);
                }
                else
                {
                    //标记发运模式下  重新转换
                    object deliveryDetailIDToMarkDeliveryDetailKey = item["IdDeliveryDetailDTO"];
                    deliveryDetailDTO = deliveryDetailIDToMarkDeliveryDetail[deliveryDetailIDToMarkDeliveryDetailKey];
                    deliveryDetailDTO.Status = DTOStatus.Modified;
                }
                // rowindex numbers the details from 0 in row order and becomes their Code.
                ConvertDetail(deliveryDTO, item, deliveryDetailDTO, rowindex);
                // Every detail takes the head's mark-delivery flag, whichever mode it was
                // converted in.
                deliveryDetailDTO.IsMarkDelivery = deliveryDTO.IsMarkDelivery;
                listDetailToolId.Add(item["id"].ToString());
                // The same list object is stored on each pass, so the dynamic field ends up
                // holding every tool detail id.
                deliveryDTO.SetDynamicFieldValue("ListDeailToolId", listDetailToolId);
                // Each source voucher is kept once, and a code is added only together with its id,
                // so the two lists stay aligned. For example, rows from vouchers 7, 7 and 9 give
                // ids [7, 9] and the codes of the first 7 row and of the 9 row.
                if (!sourceVoucherIdList.Contains(item["SourceVoucherId"].ToString()))
                {
                    sourceVoucherIdList.Add(item["SourceVoucherId"].ToString());
                    sourcevoucherCodeList.Add(item["SourceVoucherCode"].ToString());
                }
                rowindex++;
            }
            // The distinct source ids and codes are stored once, after all rows have been
            // processed.
            deliveryDTO.SetDynamicFieldValue("ListSourceVoucherId", sourceVoucherIdList);
            deliveryDTO.SetDynamicFieldValue("ListSourceVoucherCode", sourcevoucherCodeList);
        }

        public void ConvertHead(DataRow rowHead, DeliveryDTO deliveryDTO)
        {
            foreach (String prop in ConvertHeadProperties)
            {
                // Nulls and DBNull are both skipped here, so an empty head column is not written;
                // the logistics status does not read its column and is always set.
                if (rowHead[prop] != null && (rowHead[prop] != DBNull.Value || prop == "LogisticsStatus"))
                {
                    // SourceVoucherTs arrives as a byte array and is stored as a hex string.
                    if (prop == "SourceVoucherTs")
                    {
                        deliveryDTO.SetFieldValue(prop, Util.ConvertBytesToHex(rowHead[prop] as byte[], false));
                    }
                    else if (prop == "LogisticsStatus")
                    {
                        EnumItem targetLogisticsStatusEnum = deliveryDTO.GetDynamicFieldValue("SCM.Base.SCMEnum.TargetLogisticsStatus") as EnumItem;
                        deliveryDTO.LogisticsStatus = targetLogisticsStatusEnum;
                    }
                    else if (prop == "PayType")
                    {
                        // The column's text is passed to the enum service, and the resulting item
                        // replaces PayType. ExpressType below works the same way.
                        EnumItem enumItem = (ServiceFactory.getService<IEnumService>().getEnumItem(rowHead[prop].ToString()));
                        deliveryDTO.PayType = enumItem;
                    }
                    else if (prop == "ExpressType")
                    {
                        EnumItem enumItem = (ServiceFactory.getService<IEnumService>().getEnumItem(rowHead[prop].ToString()));
                        deliveryDTO.ExpressType = enumItem;
                    }
                    else if (prop == "IsMarkDelivery")
                    {
                        // When the target logistics status is Marked, the head's IsMarkDelivery
                        // keeps its current value instead of taking the tool row's.
                        EnumItem targetLogisticsStatusEnum = deliveryDTO.GetDynamicFieldValue("SCM.Base.SCMEnum.TargetLogisticsStatus") as EnumItem;
                        if (targetLogisticsStatusEnum != SCMEnum.LogisticsStatus.Marked)
                        {
                            deliveryDTO.SetFieldValue(prop, rowHead[prop].ToString());
                        }
                    }
                    else
                    {
                        // Any other listed property is written as its column's string form through
                        // SetFieldValue.
                        deliveryDTO.SetFieldValue(prop, rowHead[prop].ToString());
                    }
                }
            }
        }

        public void ConvertDetail(DeliveryDTO deliveryDTO, DataRow rowDetail, DeliveryDetailDTO deliveryDetailDTO, int rowindex)
        {
            // Code is the zero-padded row index, so 3 gives "0003" and 12 gives "0012". Every
            // detail starts undivided.
            deliveryDetailDTO.Code = rowindex.ToString("0000");
            deliveryDetailDTO.DivideStatus = SCMEnum.DivideStatus.UnDivided;
            foreach (string prop in ConvertDetailProperties)
            {
                // Non-empty columns are copied as in ConvertHead. Both timestamps are turned into
                // hex, and LogisticsStatus comes from the delivery's target status rather than
                // from the column.
                if (rowDetail[prop] != null && rowDetail[prop] != DBNull.Value)
                {
                    if (prop == "SourceVoucherDetailTs" || prop == "SourceVoucherTs")
                    {
                        deliveryDetailDTO.SetFieldValue(prop, Util.ConvertBytesToHex(rowDetail[prop] as byte[], false));
                    }
                    else if (prop == "LogisticsStatus")
                    {
                        EnumItem targetLogisticsStatusEnum = deliveryDTO.GetDynamicFieldValue("SCM.Base.SCMEnum.TargetLogisticsStatus") as EnumItem;
                        deliveryDetailDTO.LogisticsStatus = targetLogisticsStatusEnum;
                    }
                    else if (prop == "PayType")
                    {
                        EnumItem enumItem = (ServiceFactory.getService<IEnumService>().getEnumItem(rowDetail[prop].ToString()));
                        deliveryDetailDTO.PayType = enumItem;
                    }
                    else if (prop == "ExpressType")
                    {
                        EnumItem enumItem = (ServiceFactory.getService<IEnumService>().getEnumItem(rowDetail[prop].ToString()));
                        deliveryDetailDTO.ExpressType = enumItem;
                    }
                    else
                    {
                        deliveryDetailDTO.SetFieldValue(prop, rowDetail[prop].ToString());
                    }
                }
                else if (prop.Equals("Quantity") || prop.Equals("Quantity2"))
                {
                    deliveryDetailDTO.SetFieldValue(prop, null);
                }
            }

            // Without a transport document number, the flag is ElecOrderIsNull. With a number but
            // mark delivery switched off, it is NotElecOrder. Otherwise the row's ElecOrderFlag
            // column is kept only when it resolves to IsElecOrder, and any other value becomes
            // NotElecOrder. The ElecOrderFlag column is read only in this last case.
            if (String.IsNullOrEmpty(deliveryDetailDTO.TransDocNo))
            {
                deliveryDetailDTO.ElecOrderFlag = SCMEnum.LogisticsElecOrderFlag.ElecOrderIsNull;
            }
            else if (!SCMOption.IsMarkDeliveryInUse)
            {
                deliveryDetailDTO.ElecOrderFlag = SCMEnum.LogisticsElecOrderFlag.NotElecOrder;
            }
            else
            {
                var elecOrderFlagColumn = SCMEnum.GetEnumValue(rowDetail["ElecOrderFlag"].ToString());
                if (elecOrderFlagColumn != null && elecOrderFlagColumn.Id == SCMEnum.LogisticsElecOrderFlag.IsElecOrder.Id)
                {
                    deliveryDetailDTO.ElecOrderFlag = SCMEnum.GetEnumValue(rowDetail["ElecOrderFlag"].ToString());
                }
                else
                {
                    deliveryDetailDTO.ElecOrderFlag = SCMEnum.LogisticsElecOrderFlag.NotElecOrder;
                }
            }
        }

        #endregion 转单
    }
}
