/*
 * Shared helpers for member-module vouchers: option checks, warehouse and retail-price sync for
 * gift detail rows, barcode generation, ID chunking into SQL fragments, and a local REST call that
 * resets caches. The barcode path reads the ReCreateBarCode option once and picks the detail rows
 * to process. It turns each chosen row into an attribute dictionary with ConvertToDetailDic and
 * sends the list, with the head dictionary from ConvertToHeadDic, to IInvBarCodeSolutionService.
 * The returned codes are written back by position. Every SQL string built here passes its values
 * through EscapeSqlValue. ResetCache reports its outcome only through the static msg field set by
 * the Success and Error callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Ufida.T.AA.Interface;
using Ufida.T.AA.DTO;
using Ufida.T.BAP.BusinessApplication.Util.SyncReference;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.ME.DTO;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.Interface;
using Ufida.T.AA.Interface.InvBarCode;
using Ufida.T.SCM.Base;
using Ufida.T.SM.PeriodSetting.DTO;
using Ufida.T.SM.PeriodSetting.Interface;
using System.Linq;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.FunctionEnableSetting.Interface;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Server;
using Ufida.T.EAP.Rest;
namespace Ufida.T.ME.BE
{
    using DTO = Ufida.T.EAP.Domains.DTO;

    public partial class MECommonHelper
    {
        #region boolean判断

        /// <summary>
        /// 获取当前账套条码是否已经启用
        /// </summary>
        public static bool IsBarCodeManaged()
        {
            AccInformationDTO accInfo = ServiceFactory.getService<Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo>().
               GetAccountInfo("UA", "BarCodeManage") as AccInformationDTO;
            // Only the exact string "1" counts as enabled; any other value, including null,
            // returns false.
            if (accInfo.Value == "1")
            {
                return true;
            }
            return false;
        }
        #endregion


        #region  VOId转换

        /// <summary>
        /// 单据保存仓存档案同步
        /// </summary>
        /// <param name="sendDTOList"></param>
        public static void SyncWarehouseReferenceProperties(IList<IntegralForGiftDetailDTO> sendDTOList)
        {
            // The rows are copied into an IList<DTO> because SyncReferenceProperty takes the base
            // type and IList<T> is not covariant.
            IList<DTO> curList = new List<DTO>();
            foreach (IntegralForGiftDetailDTO d in sendDTOList)
            {
                curList.Add(d);
            }
            AbstractSyncReference syncReference = new AbstractSyncReference();
            string selectOql = "WarehouseDTO.{Id,Code,Name}";
            // Passes the id field name idwarehouse and the reference property Warehouse, with OQL
            // that limits the loaded warehouse fields to Id, Code and Name.
            syncReference.SyncReferenceProperty(curList, new WarehouseDTO(), "idwarehouse", "Warehouse", selectOql);
        }


        /// <summary>
        /// 同步存货单位零售价
        /// </summary>
        /// <param name="sendDTOList"></param>
        public static void SyncInventoryUnitPriceList(IList<IntegralForGiftDetailDTO> sendDTOList)
        {
            UFTable uFTable = new UFTable();
            foreach (IntegralForGiftDetailDTO d in sendDTOList)
            {
                // Runs one query per detail row, matching on both inventory and unit, with the
                // values quote-escaped.
                string selectSql = "select RetailPriceNew from AA_InventoryPrice where idinventory='" + EscapeSqlValue(d.Idinventory) + "' and idunit='" + EscapeSqlValue(d.Idunit) + "'";
                uFTable = DBSessionFactory.getDBSession().findTable(selectSql);
                // Rows with no price record, or a NULL price, keep their existing Price and
                // Amount.
                if (uFTable.Count > 0)
                {
                    if (!(uFTable[0]["RetailPriceNew"] is DBNull))
                    {
                        d.Price = MECommonHelper.SqlTypeToDecimal(uFTable[0]["RetailPriceNew"]);
                        // Amount is recomputed from the new price; for example, a price of 12.5
                        // and a quantity of 4 give 50.
                        d.Amount = d.Price * d.Quantity;
                    }
                }
            }
        }
        /// <summary>
        /// 同步存货单位零售价
        /// </summary>
        /// <param name="Idinventory"></param>
        /// <param name="Idunit"></param>
        public static decimal? SyncInventoryRetailPriceNew(string Idinventory, string Idunit)
        {
            UFTable uFTable = new UFTable();
            string selectSql = "select RetailPriceNew from AA_InventoryPrice where idinventory='" + EscapeSqlValue(Idinventory) + "' and idunit='" + EscapeSqlValue(Idunit) + "'";
            uFTable = DBSessionFactory.getDBSession().findTable(selectSql);
            // Unlike SyncInventoryUnitPriceList, this reads the first row without checking the
            // count; a NULL price is returned as 0 through SqlTypeToDecimal.
            return MECommonHelper.SqlTypeToDecimal(uFTable[0]["RetailPriceNew"]);
        }

        private static string EscapeSqlValue(object value)
        {
            // Doubles single quotes for use inside a quoted SQL literal, so O'Neil becomes
            // O''Neil; Convert.ToString turns null into an empty string.
            return Convert.ToString(value).Replace("'", "''");
        }
        #endregion

        #region 条码相关

        /// <summary>
        /// 获取"是否重算条码"参数配置选项值
        /// </summary>
        public static bool GetOptionReCreateBarCode()
        {
            // Reads the same kind of UA option as IsBarCodeManaged, but through MEOption, and
            // likewise treats only "1" as true.
            if (MEOption.GetProperty("UA", "ReCreateBarCode").Value == "1")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 设置单据明细行条码
        /// </summary>
        /// <param name="voucherDTO"></param>
        /// <param name="detailList"></param>
        public static void SetBarCodeInfo(DTO voucherDTO, IEnumerable detailList, string voucherCode)
        {
            // Fills InventoryBarCode on detail rows that have an inventory, are not marked deleted
            // and have no barcode yet, or are modified while the ReCreateBarCode option is on.
            if (detailList == null) return;

            // The option is read once, so every row in this call follows the same setting.
            bool recreate = GetOptionReCreateBarCode();

            //单据头信息
            Dictionary<string, string> voucherHeadDic = ConvertToHeadDic(voucherDTO);

            List<Dictionary<string, string>> detailDicList = new List<Dictionary<string, string>>();

            List<string> barCodeList = new List<string>();

            // detailDTOList and detailDicList are filled together, so index i names the same row
            // in both; the write-back loop depends on this.
            IList<DTO> detailDTOList = new List<DTO>();

            object detailBarCode = string.Empty;
            foreach (DTO detailDTO in detailList)
            {
                detailBarCode = detailDTO.GetFieldValue("InventoryBarCode");
                // Rows that already have a barcode are skipped here unless the
                // ReCreateBarCode option is on.
                if (!recreate && detailBarCode != null && !string.IsNullOrWhiteSpace(detailBarCode.ToString()))
                {
                    continue;
                }
                // Rows marked Delete and rows without an Inventory are never sent to the barcode
                // service.
                if (detailDTO.Status != DTOStatus.Delete && detailDTO.GetFieldValue("Inventory") != null)
                {
                    detailBarCode = detailDTO.GetFieldValue("InventoryBarCode");

                    if (recreate)
                    {
                        // With recreate on, a row that already has a barcode is still skipped when
                        // it is Original or New. Only rows in other statuses, such as Modified,
                        // get a new code; for example, a Modified row with barcode X is resent.
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(detailBarCode)) && (detailDTO.Status == DTOStatus.Original || detailDTO.Status == DTOStatus.New))
                        {
                            continue;
                        }
                    }
                    else//不用重算条码就跳过有条码的行
                    {
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(detailBarCode)))
                        {
                            continue;
                        }
                    }
                    detailDTOList.Add(detailDTO);

                    Dictionary<string, string> detailDic = ConvertToDetailDic(voucherDTO, detailDTO);

                    detailDicList.Add(detailDic);
                }
            }

            //调用条码算法服务得到最终条码串
            barCodeList = ServiceFactory.getService<IInvBarCodeSolutionService>().BarCodeMatch(detailDicList, voucherHeadDic, voucherCode);
            //回写明细的条码列barCodeList
            if (barCodeList.Count == 0)
            {
                return;
            }

            // Codes are assigned by position, so the service must return one code per selected
            // row, in order.
            for (int i = 0; i < detailDTOList.Count; i++)
            {
                detailDTOList[i].SetFieldValue("InventoryBarCode", barCodeList[i]);

                // Original rows are flagged Modified once their barcode changes; New rows keep
                // their status.
                if (detailDTOList[i].Status == DTOStatus.Original)
                {
                    detailDTOList[i].SetFieldValue("Status", DTOStatus.Modified);
                }
            }
        }

        /// <summary>
        /// 组织成明细字典
        /// </summary>
        /// <param name="voucherDTO"></param>
        /// <param name="detail"></param>
        /// <returns></returns>
        private static Dictionary<string, string> ConvertToDetailDic(DTO voucherDTO, DTO detail)
        {
            Dictionary<string, string> detailDic = new Dictionary<string, string>();//一行明细信息转换的字典
            // Code and Name are read through the DTO base type; Specification, Shorthand and the
            // nested references come from InventoryDTO.
            InventoryDTO inventoryDTO = detail.GetFieldValue("Inventory") as InventoryDTO;


            //存货编码
            detailDic.Add(InvBarCodeInfoEnum.InventoryCode.ToString(), (inventoryDTO as DTO).Code);
            //存货名称
            detailDic.Add(InvBarCodeInfoEnum.InventoryName.ToString(), (inventoryDTO as DTO).Name);
            //规格型号
            detailDic.Add(InvBarCodeInfoEnum.Specification.ToString(), inventoryDTO.Specification);
            //助记码
            detailDic.Add(InvBarCodeInfoEnum.ShortHand.ToString(), inventoryDTO.Shorthand);
            // Keys for product info, class, supplier, warehouse, marketing organ and expiry are
            // added only when the source is present. Readers of the dictionary must therefore
            // allow for missing keys. InvSCost is always present and is an empty string when it
            // has no value.
            if (inventoryDTO.ProductInfo != null)
            {
                //货号编码
                detailDic.Add(InvBarCodeInfoEnum.ProductInfoCode.ToString(), inventoryDTO.ProductInfo.Code);
                //货号名称
                detailDic.Add(InvBarCodeInfoEnum.ProductInfoName.ToString(), inventoryDTO.ProductInfo.Name);
            }
            if (inventoryDTO.InventoryClass != null)
            {
                //存货分类编码
                detailDic.Add(InvBarCodeInfoEnum.InventoryClassCode.ToString(), inventoryDTO.InventoryClass.Code);
                //存货分类名称
                detailDic.Add(InvBarCodeInfoEnum.InventoryClassName.ToString(), inventoryDTO.InventoryClass.Name);
            }
            //存货标准成本
            detailDic.Add(InvBarCodeInfoEnum.InvSCost.ToString(), !inventoryDTO.InvSCost.HasValue ? string.Empty : inventoryDTO.InvSCost.ToString());
            if (inventoryDTO.Partner != null)
            {
                //供应商编码
                detailDic.Add(InvBarCodeInfoEnum.SupplierCode.ToString(), inventoryDTO.Partner.Code);
                //供应商名称
                detailDic.Add(InvBarCodeInfoEnum.SupplierName.ToString(), inventoryDTO.Partner.Name);
            }
            if (inventoryDTO.Warehouse != null)
            {
                detailDic.Add(InvBarCodeInfoEnum.WarehouseCode.ToString(), inventoryDTO.Warehouse.Code);
                detailDic.Add(InvBarCodeInfoEnum.WarehouseName.ToString(), inventoryDTO.Warehouse.Name);
            }
            //营销组织编码
            if (inventoryDTO.MarketingOrgan != null)
            {
                detailDic.Add(InvBarCodeInfoEnum.MarketingOrganCode.ToString(), inventoryDTO.MarketingOrgan.Code);
            }
            if (inventoryDTO.Expired.HasValue)//保质期
            {
                detailDic.Add(InvBarCodeInfoEnum.InventoryExpired.ToString(), inventoryDTO.Expired.ToString());
            }
            //生产日期
            detailDic.Add(InvBarCodeInfoEnum.MadeRecordDate.ToString(), TPDateTime.ToString(inventoryDTO.MadeRecordDate));

            // SCMBarCode adds the inventory record's user-defined attributes to the same
            // dictionary.
            SCMBarCode.ConvertToDetailDicForInventoryUserDefine(inventoryDTO, detailDic);//存货档案自定义属性对应的

            #region  单据明细行

            // This is the warehouse on the voucher row, stored under the VoucherWh keys, separate
            // from the inventory's own warehouse added above.
            object warehouse = detail.GetFieldValue("Warehouse");
            if (warehouse != null)
            {
                detailDic.Add(InvBarCodeInfoEnum.VoucherWhCode.ToString(), (warehouse as WarehouseDTO).Code);
                detailDic.Add(InvBarCodeInfoEnum.VoucherWhName.ToString(), (warehouse as WarehouseDTO).Name);

            }
            string batch = null;
            if (detail.GetFieldValue("Batch") != null)
            {
                batch = detail.GetFieldValue("Batch").ToString();
            }
            // A batch that is blank or only whitespace is left out.
            if (!string.IsNullOrWhiteSpace(batch))
            {
                detailDic.Add(InvBarCodeInfoEnum.VoucherBatch.ToString(), batch);
            }
            // DateTime.MinValue marks "no expiry date", so only a real converted date is added.
            DateTime expiryDate = DateTime.MinValue;
            if (detail.GetFieldValue("ExpiryDate") != null)
            {
                expiryDate = TPDateTime.ToDateTime(Convert.ToString(detail.GetFieldValue("ExpiryDate")));
            }
            if (expiryDate != DateTime.MinValue)
            {
                detailDic.Add(InvBarCodeInfoEnum.VoucherExpiryDate.ToString(), TPDateTime.ToString(expiryDate));
            }

            // Unit is used without a null check, so every row that reaches this point must carry a
            // unit.
            UnitDTO unitDTO = detail.GetFieldValue("Unit") as UnitDTO;
            detailDic.Add(InvBarCodeInfoEnum.UnitCode.ToString(), (unitDTO as DTO).Code);
            detailDic.Add(InvBarCodeInfoEnum.UnitName.ToString(), (unitDTO as DTO).Name);

            detailDic.Add(InvBarCodeInfoEnum.UnitID.ToString(),  ((unitDTO as DTO).ID.ToString()));
            object quanity = detail.GetFieldValue("Quantity");
            // A missing Quantity is sent as an empty string rather than being left out.
            detailDic.Add(InvBarCodeInfoEnum.VoucherQuantity.ToString(), quanity == null ? string.Empty : quanity.ToString());

            // Voucher-row free items and user-defined fields are added last, after the fixed keys.
            SCMBarCode.ConvertToDetailDicForVoucherFreeItem(detail, detailDic);
            SCMBarCode.ConvertToDetailDicForVoucherUserDefine(detail, detailDic);
            #endregion

            return detailDic;
        }
        #endregion 
        #region 私有方法



        /// <summary>
        /// 重新检查集合中的ID串是否合法
        /// </summary>
        /// <param name="ids">id集合</param>
        /// <returns>去重后的id集合</returns>
        public IList<string> GetIdsList(string[] ids, int count)
        {
            // Removes duplicates, then splits the IDs into comma-separated, quoted fragments of at
            // most count IDs each. For example, five IDs with count 2 give three passes (5 / 2 +
            // 1) and produce 'a','b' then 'c','d' then 'e'.
            IList<string> returnId = new List<string>();
            //除去ID串中重复问题
            ids = CheckIds(ids);
            //按指定条数拼装相应的sql语句片段
            int privilegeIdsCount = ids.Length / count + 1;
            for (int i = 0; i < privilegeIdsCount; i++)
            {
                if (i != privilegeIdsCount - 1)
                {
                    StringBuilder idListStr = new StringBuilder();
                    for (int j = 0; j < count; j++)
                    {
                        idListStr.Append("'" + EscapeSqlValue(ids[i * count + j]) + "'");
                        if (j != count - 1)
                        {
                            idListStr.Append(",");
                        }
                    }
                    if (!string.IsNullOrEmpty(idListStr.ToString()))
                    {
                        returnId.Add(idListStr.ToString());
                    }
                }
                else
                {
                    StringBuilder idListStr = new StringBuilder();
                    // The last pass takes whatever is left; when the ID count is an exact multiple
                    // of count, nothing is left. For example, four IDs with count 2 leave zero
                    // here.
                    for (int j = 0; j < ids.Length - i * count; j++)
                    {
                        idListStr.Append("'" + EscapeSqlValue(ids[i * count + j]) + "'");
                        if (j != ids.Length - i * count - 1)
                        {
                            idListStr.Append(",");
                        }
                    }
                    // That empty last fragment is dropped here, so the result holds only non-empty
                    // fragments.
                    if (!string.IsNullOrEmpty(idListStr.ToString()))
                    {
                        returnId.Add(idListStr.ToString());
                    }
                }
            }
            return returnId;
        }

        /// <summary>
        /// 重新检查集合中的ID串是否合法
        /// </summary>
        /// <param name="ids">id集合</param>
        /// <returns>去重后的id集合</returns>
        public IList<string> GetIdsList(IList idList, int count)
        {
            string[] ids = new string[idList.Count];
            int j = 0;
            // The untyped list is copied into an array so it can go through the same dedupe and
            // chunking path.
            foreach (string id in idList)
            {
                ids[j] = id;
                j++;
            }
            return this.GetIdsList(ids, count);
        }

        private string[] CheckIds(string[] ids)
        {
            // Keeps the first occurrence of each ID, in order. It drops entries that are empty
            // after Trim, and later entries equal to any earlier one ignoring case. For example,
            // A, a, a blank entry and B become A and B. Comparison uses the untrimmed text, so "
            // A" and "A" both stay.
            IList<int> removeIndex = new List<int>();
            //去掉重复的数值
            for (int i = 0; i < ids.Length; i++)
            {
                //串中存在空值||尝试放到前边判断
                if (string.IsNullOrEmpty(ids[i].Trim()))
                {
                    removeIndex.Add(i);
                    continue;
                }
                if (i == 0)
                    continue;
                for (int j = 0; j < i; j++)
                {
                    if (ids[i].Equals(ids[j], StringComparison.OrdinalIgnoreCase))
                    {
                        removeIndex.Add(i);
                        break;
                    }
                }
            }
            string[] newIds = new string[ids.Length - removeIndex.Count];
            int newIndex = 0;
            for (int i = 0; i < ids.Length; i++)
            {
                if (!removeIndex.Contains(i))
                {
                    newIds[newIndex] = ids[i];
                    newIndex++;
                }
            }
            return newIds;
        }

        /// <summary>
        /// DBNull maps to 0 rather than null; any other value goes through Convert.ToDecimal, which
        /// also gives 0 for a C# null.
        /// </summary>
        public static decimal? SqlTypeToDecimal(object sqlValue)
        {
            if (sqlValue == DBNull.Value)
            {
                return 0M;
            }
            return Convert.ToDecimal(sqlValue);
        }
        #region 刷新参数
        /// <summary>
        /// A single static message shared by every ResetCache call; it holds whichever callback ran
        /// last.
        /// </summary>
        private static string msg = string.Empty;

        /// <summary>
        /// The success callback ignores its argument and only sets msg.
        /// </summary>
        private static Action<object> Success = staus =>
        {
            msg = "调用成功! " ;
        };

        private static Action<object> Error = ex =>
        {
            // The failure message appends an Error member read dynamically from the callback
            // argument.
            msg = "调用失败! " + ((dynamic)ex).Error;
        };
        public static void ResetCache(string tableName,string cAcc_num)
        {
            DBSession session = DBSessionFactory.getDBSession();
            UserDTO user = (UserDTO)ServiceFactory.getService<IUserService>().GetCurrentUser();
            RestCaller caller = new RestCaller();
            string serverPort = ServerConstants.WebPort.ToString();
            // Targets the REST API on the local machine at the configured ServerConstants.WebPort.
            caller.ApiUrl = "http://127.0.0.1:" + serverPort + "/tplus/api/rest?IsFree=1";
            caller.User = user.Name;
            caller.Password = "";
            // The call runs under the current user's name and the account number passed in.
            caller.Account = cAcc_num;
            caller.LoginDate = DateTime.Now;

            // Asks for both the parameter cache and the metadata cache of the given table to be
            // reset, within the current session's data source.
            var requestDTO = new { MethodName = "lanmeria.EAP.DTOData.ResetCache", Args = new { DsName = session.DsName, TableName = tableName, ResetParamCache = "true", ResetMetaDataCache = "true" } };
            Dictionary<string, string> para = new Dictionary<string, string>();
            para.Add("Api", RestSerializer.Serialize(requestDTO));
            // The request is serialized under the Api key; the outcome is reported only through
            // msg.
            caller.Rest(para, Success, Error, true);
        }


        #endregion
        #endregion 私有方法
    }
}
