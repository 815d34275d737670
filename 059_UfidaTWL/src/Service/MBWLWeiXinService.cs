/*
 * Answers mobile piece-wage queries for the logged-in person, reading and writing the response as
 * MbPBCWinXinResponseEntity. Both public queries run the same checks in the same order:
 * NoBindPerson, then the function switch, then RecordAction, then JSON parsing and date
 * validation. Only after those pass do they build model.Data and fill Detail. Detail is filled by
 * running SQL on the piece-wage settle tables and turning each result row into PBCDetailEntity,
 * PBCDetail and PBCItem objects. QueryWLDetail covers a whole wages month and ends its list with a
 * totals entry from GetPBCDetialTotal. QueryWLDataDetail covers a single day. The person, user and
 * settings used come from inherited members: _ctx, thisLoginPersonDTO, accountInfoService and
 * ParseSql.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.PBC.Service;
using Ufida.T.PBC.DTO;
using Ufida.T.WL.DTO;
using System.Data;
using Ufida.T.PBC.Interface;
using Ufida.T.WL.Interface;

namespace Ufida.T.WL.Service
{
    /// <summary>
    /// Everything the queries rely on besides its own private helpers comes from
    /// MBPBCWeiXinService: NoBindPerson, RecordAction, GetBeginEndDate and the context fields.
    /// </summary>
    public class MBWLWeiXinService : MBPBCWeiXinService, IMBWLWeiXinService
    {

        /// <summary>
        /// 微信查询物流计件工资明细
        /// </summary>
        /// <param name="Param">Json参数</param>
        /// <returns></returns>
        public MbPBCWinXinResponseEntity QueryWLDetail(string Param)
        {
            MbPBCWinXinResponseEntity model = new MbPBCWinXinResponseEntity()
            {
                ErrorMsg = null
            };

            //未绑定人员信息返回
            model = this.NoBindPerson();
            // The response from NoBindPerson replaces the model. When it reports failure, it is
            // returned without any further checks.
            if (model.IsSucceed == false)
            {
                return model;
            }

            //如果功能未启用，直接返回
            if (ThisFunctionEnable() == false)
            {
                // When the switch is off, the code returns before RecordAction runs, so a refused
                // call leaves no access record.
                model.IsSucceed = false;
                model.ErrorMsg = new WLError(2000);
                return model;
            }

            //记录访问情况
            this.RecordAction("QueryPBCDetail");

            //提取参数
            MbPBCWinXinRequestEntity Requestmodel = AjaxPro.JavaScriptDeserializer.DeserializeFromJson<MbPBCWinXinRequestEntity>(Param);

            DateTime searchDate = new DateTime();
            // An unparseable SearchDate returns error 1005 before any query runs.
            if (DateTime.TryParse(Requestmodel.SearchDate, out searchDate) == false)
            {
                model.IsSucceed = false;
                model.ErrorMsg = new Error(1005);
                return model;
            }

            model.IsSucceed = true;
            // model.Data is created here from the system begin date, so it has to exist before
            // UserName and Detail are set on it.
            model.Data = this.GetBeginEndDate(new WLCommService().GetSystemBeginDateTime());
            // If no login person DTO is loaded, the name is taken from the context instead.
            model.Data.UserName = this.thisLoginPersonDTO == null ? this._ctx.PersonName : this.thisLoginPersonDTO.Name;
            //查询数据记录
            model.Data.Detail = GetWLDetial(searchDate);
            // The totals entry is added to the same Detail list in place, so a non-empty list ends
            // with it.
            GetPBCDetialTotal(model.Data.Detail);
            return model;
        }


        /// <summary>
        /// 微信查询物流计件当日明细
        /// </summary>
        /// <param name="Param">Json参数</param>
        /// <returns></returns>
        public MbPBCWinXinResponseEntity QueryWLDataDetail(string Param)
        {
            MbPBCWinXinResponseEntity model = new MbPBCWinXinResponseEntity()
            {
                ErrorMsg = null
            };

            //未绑定人员信息返回
            model = this.NoBindPerson();
            if (model.IsSucceed == false)
            {
                return model;
            }

            //如果功能未启用，直接返回
            if (ThisFunctionEnable() == false)
            {
                model.IsSucceed = false;
                model.ErrorMsg = new WLError(2000);
                return model;
            }

            //记录访问情况
            this.RecordAction("QueryPBCDetail");

            //提取参数
            MbWLWinXinRequestEntity Requestmodel = AjaxPro.JavaScriptDeserializer.DeserializeFromJson<MbWLWinXinRequestEntity>(Param);

            DateTime searchDate = new DateTime();
            if (DateTime.TryParse(Requestmodel.SearchDate, out searchDate) == false)
            {
                model.IsSucceed = false;
                model.ErrorMsg = new Error(1005);
                return model;
            }


            DateTime searchPeriod = new DateTime();
            // Only the Year and Month of SearchPeriod are used later, as WagesYear and WagesMonth.
            // The day window comes from SearchDate.
            if (DateTime.TryParse(Requestmodel.SearchPeriod, out searchPeriod) == false)
            {
                model.IsSucceed = false;
                model.ErrorMsg = new Error(1005);
                return model;
            }


            model.IsSucceed = true;
            model.Data = this.GetBeginEndDate(new WLCommService().GetSystemBeginDateTime());
            model.Data.UserName = this.thisLoginPersonDTO == null ? this._ctx.PersonName : this.thisLoginPersonDTO.Name;
            //查询数据记录
            model.Data.Detail = GetWLDataDetail(searchPeriod, searchDate.AddDays(Requestmodel.CountDay), searchDate.AddDays(Requestmodel.CountDay + 1).AddSeconds(-1));
            return model;
        }


        //判断物流的人员工资功能是否启用 
        private bool ThisFunctionEnable()
        {
            //功能是否启用
            string tagData = Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.SM.FunctionEnableSetting.Interface.IFunctionEnable>().GetAccountInfo(string.Empty, "WarehousingLogisticsWage").Value;
            // Only the exact string "1" turns the function on. Any other value, including null or
            // empty, counts as off.
            if (tagData == "1")
                return true;
            else
                return false;
        }

        /// <summary>
        /// 获取任务记录
        /// </summary>
        /// <param name="searchBeginDate">工资发放开始日期</param>
        /// <returns></returns>
        private List<PBCDetailEntity> GetWLDetial(DateTime searchBeginDate)
        {
            List<PBCDetailEntity> result = new List<PBCDetailEntity>();
            Dictionary<string, string> _miInfo = new Dictionary<string, string>();

            //数量精度
            string quantityPrecision = accountInfoService.GetAccountInfo("UA", "QuantityPrecision").Value;
            // An empty or missing quantity precision falls back to 2 decimal places.
            quantityPrecision = string.IsNullOrEmpty(quantityPrecision) ? "2" : quantityPrecision;

            //人工统计方式
            string WL_MBWageQueryType = accountInfoService.GetAccountInfo("WA", "WL_MBWageQueryType").Value;

            // The placeholders are {0} person id, {1} and {2} wages year and month, {3} quantity
            // precision and {4} the filter column condition. Rows are grouped by date and business
            // type. Rows with no BusinessType add their Amount to QuantityAmount, and typed rows
            // add theirs to OtherAmount, so in each result row one of the two is NULL.
            string sqlString = @"SELECT WLDetail.PieceWageDate,SUM(Convert(decimal(28,{3}),ISNULL(WLData.PieceQuantity,0))) PieceQuantity, SUM(CASE WHEN WLData.BusinessType IS NULL THEN Convert(decimal(28,2),ISNULL(WLData.Amount,0)) ELSE NULL END) AS  QuantityAmount,WLData.BusinessType BusinessTypeId,enumBusinessType.Name BusinessTypeName,SUM(CASE WHEN WLData.BusinessType IS NOT NULL THEN Convert(decimal(28,2),ISNULL(WLData.Amount,0)) ELSE NULL END)  AS  OtherAmount   FROM dbo.WL_LogisticsPieceWageSettle_Data WLData
                LEFT JOIN dbo.PBC_PieceWageSettle  WL on WL.ID=WLData.IdPieceWageSettleDTO
                LEFT JOIN dbo.PBC_PieceWageSettle_b  WLDetail on WLDetail.ID=WLData.IdPieceWageSettleDetailDTO
                LEFT JOIN eap_Enumitem  enumBusinessType on WLData.BusinessType=enumBusinessType.ID
                WHERE WLData.IdPerson={0} AND WL.WagesYear='{1}' AND WL.WagesMonth ='{2}' AND WL.{4}
                GROUP BY WLDetail.PieceWageDate,WLData.BusinessType,enumBusinessType.Name";

            string FilterCondition;
            // Setting "02" picks the IsGiveOut condition. "01" and every other value pick the
            // VoucherState condition. The chosen text is placed after "WL." in the query.
            if (WL_MBWageQueryType.Trim().Equals("02"))
                FilterCondition = "IsGiveOut = 56371 ";
            else if (WL_MBWageQueryType.Trim().Equals("01"))
                FilterCondition = "VoucherState = 189 ";
            else
                FilterCondition = "VoucherState = 189 ";

            // The arguments must stay in this order because their positions match the {n}
            // placeholders in the SQL text.
            sqlString = string.Format(sqlString, _ctx.PersonId, searchBeginDate.Year, searchBeginDate.Month, quantityPrecision, FilterCondition);

            // Rows are grouped in memory by the text of PieceWageDate, giving one PBCDetailEntity
            // per date, in the order dates first appear in the result.
            foreach (var item in (from DataRow t in this.ParseSql.GetExecuteDataBySqlForNI(sqlString.ToString(), _ctx.UserID).DataTable.Rows select t).GroupBy(t => t["PieceWageDate"].ToString()))
            {
                PBCDetailEntity detial = new PBCDetailEntity();
                detial.SalaryDate = item.Key;
                detial.IsTotal = false;
                detial.Details = new List<PBCDetail>();
                foreach (var SubWLDetial in item.ToList())
                {
                    PBCDetail message = new PBCDetail();
                    message.Items = new List<PBCItem>();
                    PBCItem sub = new PBCItem();
                    sub.ItemName = "计件数量";
                    // Values are stored as strings. A NULL column becomes an empty string through
                    // DBNull.ToString. GetPBCDetialTotal later parses these values back by
                    // ItemName, so the item names used here must match the ones it searches for.
                    sub.ItemValue = SubWLDetial["PieceQuantity"].ToString();
                    sub.ValueType = ValueTypeEnum.string_1;
                    message.Items.Add(sub);

                    sub = new PBCItem();
                    sub.ItemName = "计件工资";
                    sub.ItemValue = SubWLDetial["QuantityAmount"].ToString();
                    sub.ValueType = ValueTypeEnum.string_1;
                    message.Items.Add(sub);

                    sub = new PBCItem();
                    sub.ItemName = "奖罚类型";
                    sub.ItemValue = SubWLDetial["BusinessTypeName"].ToString();
                    sub.ValueType = ValueTypeEnum.string_1;
                    message.Items.Add(sub);

                    sub = new PBCItem();
                    sub.ItemName = "奖罚金额";
                    sub.ItemValue = SubWLDetial["OtherAmount"].ToString();
                    sub.ValueType = ValueTypeEnum.string_1;
                    message.Items.Add(sub);


                    detial.Details.Add(message);
                }
                result.Add(detial);
            }
            return result;

        }


        /// <summary>
        /// 获取任务记录
        /// </summary>
        /// <param name="SearchPeriod">工资期间</param>
        /// <param name="searchBeginDate">工资发放开始日期</param>
        /// <param name="searchEndDate">工资发放结束日期</param>
        /// <returns></returns>
        private List<PBCDetailEntity> GetWLDataDetail(DateTime SearchPeriod, DateTime searchBeginDate, DateTime searchEndDate)
        {
            List<PBCDetailEntity> result = new List<PBCDetailEntity>();
            PBCDetailEntity detial = new PBCDetailEntity
            {
                SalaryDate = searchBeginDate.ToString(),
                IsTotal = false,
            };
            Dictionary<string, string> _miInfo = new Dictionary<string, string>();

            //数量精度
            string quantityPrecision = accountInfoService.GetAccountInfo("UA", "QuantityPrecision").Value;
            quantityPrecision = string.IsNullOrEmpty(quantityPrecision) ? "2" : quantityPrecision;
            //单价精度
            string pricePrecision = accountInfoService.GetAccountInfo("UA", "PricePrecision").Value;
            // Price precision, 2 by default, sets the decimal scale of LabourPrice through
            // placeholder {4}.
            pricePrecision = string.IsNullOrEmpty(pricePrecision) ? "2" : pricePrecision;
            //人工统计方式
            string WL_MBWageQueryType = accountInfoService.GetAccountInfo("WA", "WL_MBWageQueryType").Value;


            // The placeholders are {0} person, {1} and {2} window bounds as culture-formatted
            // text, {3} quantity precision, {4} price precision, {5} filter, and {6} and {7}
            // period year and month. The two halves split rows by the sign of PieceQuantity, with
            // NULL treated as 0 and so placed in the first half. As a result, positive and
            // negative quantities of the same product, unit, price and type come back as separate
            // rows, with the larger quantity first.
            string sqlString = @"SELECT *FROM (
SELECT WLDetail.PieceWageDate,Inventory.code InventoryCode,Inventory.name InventoryName,Unit.name UnitName,Convert(decimal(28,{4}),ISNULL(WLData.LabourPrice,0)) LabourPrice,
SUM(Convert(decimal(28,{3}),WLData.PieceQuantity)) PieceQuantity, SUM(Convert(decimal(28,2),ISNULL(WLData.Amount,0))) AS Amount,WLData.BusinessType BusinessTypeId,enumBusinessType.Name BusinessTypeName  FROM dbo.WL_LogisticsPieceWageSettle_Data WLData
                LEFT JOIN dbo.PBC_PieceWageSettle  WL on WL.ID=WLData.IdPieceWageSettleDTO
                LEFT JOIN dbo.PBC_PieceWageSettle_b  WLDetail on WLDetail.ID=WLData.IdPieceWageSettleDetailDTO
				LEFT JOIN dbo.AA_Inventory  Inventory on Inventory.ID=WLData.IdInventory
				LEFT JOIN dbo.AA_Unit  Unit on Unit.ID=WLData.IdUnit
                LEFT JOIN eap_Enumitem  enumBusinessType on WLData.BusinessType=enumBusinessType.ID
                WHERE WLData.IdPerson={0} AND WL.WagesYear={6} AND WL.WagesMonth ={7} AND WLDetail.PieceWageDate >='{1}' AND WLDetail.PieceWageDate <='{2}' AND ISNULL(WLData.PieceQuantity,0)>=0 AND WL.{5}
                GROUP BY WLDetail.PieceWageDate,WLData.IdInventory,Inventory.code,Inventory.name,WLData.IdUnit,Unit.name,WLData.LabourPrice,WLData.BusinessType,enumBusinessType.Name
UNION ALL
SELECT WLDetail.PieceWageDate,Inventory.code InventoryCode,Inventory.name InventoryName,Unit.name UnitName,Convert(decimal(28,{4}),ISNULL(WLData.LabourPrice,0)) LabourPrice,
SUM(Convert(decimal(28,{3}),WLData.PieceQuantity)) PieceQuantity, SUM(Convert(decimal(28,2),ISNULL(WLData.Amount,0))) AS Amount,WLData.BusinessType BusinessTypeId,enumBusinessType.Name BusinessTypeName  FROM dbo.WL_LogisticsPieceWageSettle_Data WLData
                LEFT JOIN dbo.PBC_PieceWageSettle  WL on WL.ID=WLData.IdPieceWageSettleDTO
                LEFT JOIN dbo.PBC_PieceWageSettle_b  WLDetail on WLDetail.ID=WLData.IdPieceWageSettleDetailDTO
				LEFT JOIN dbo.AA_Inventory  Inventory on Inventory.ID=WLData.IdInventory
				LEFT JOIN dbo.AA_Unit  Unit on Unit.ID=WLData.IdUnit
                LEFT JOIN eap_Enumitem  enumBusinessType on WLData.BusinessType=enumBusinessType.ID
                WHERE WLData.IdPerson={0} AND WL.WagesYear={6} AND WL.WagesMonth ={7} AND WLDetail.PieceWageDate >='{1}' AND WLDetail.PieceWageDate <='{2}' AND ISNULL(WLData.PieceQuantity,0)<0 AND WL.{5}
                GROUP BY WLDetail.PieceWageDate,WLData.IdInventory,Inventory.code,Inventory.name,WLData.IdUnit,Unit.name,WLData.LabourPrice,WLData.BusinessType,enumBusinessType.Name) T
ORDER BY PieceWageDate,InventoryCode,PieceQuantity desc,BusinessTypeName";

            string FilterCondition;
            if (WL_MBWageQueryType.Trim().Equals("02"))
                FilterCondition = "IsGiveOut = 56371 ";
            else if (WL_MBWageQueryType.Trim().Equals("01"))
                FilterCondition = "VoucherState = 189 ";
            else
                FilterCondition = "VoucherState = 189 ";

            // Here SearchPeriod fills {6} and {7}, while the window bounds fill {1} and {2}.
            sqlString = string.Format(sqlString, _ctx.PersonId, searchBeginDate, searchEndDate, quantityPrecision, pricePrecision, FilterCondition, SearchPeriod.Year, SearchPeriod.Month);

            // Rows are grouped by PieceWageDate. Within a group, each row becomes a PBCDetail with
            // six items in a fixed order.
            foreach (var item in (from DataRow t in this.ParseSql.GetExecuteDataBySqlForNI(sqlString.ToString(), _ctx.UserID).DataTable.Rows select t).GroupBy(t => t["PieceWageDate"].ToString()))
            {
                detial.Details = new List<PBCDetail>();
                foreach (var SubWLDetial in item.ToList())
                {
                    PBCDetail message = new PBCDetail();
                    message.Items = new List<PBCItem>();
                    PBCItem sub = new PBCItem();
                    sub.ItemName = "产品名称";
                    sub.ItemValue = SubWLDetial["InventoryName"].ToString();
                    sub.ValueType = ValueTypeEnum.string_1;
                    message.Items.Add(sub);

                    sub = new PBCItem();
                    sub.ItemName = "计件数量";
                    sub.ItemValue = SubWLDetial["PieceQuantity"].ToString();
                    sub.ValueType = ValueTypeEnum.string_1;
                    message.Items.Add(sub);

                    sub = new PBCItem();
                    sub.ItemName = "计件单位";
                    sub.ItemValue = SubWLDetial["UnitName"].ToString();
                    sub.ValueType = ValueTypeEnum.string_1;
                    message.Items.Add(sub);

                    sub = new PBCItem();
                    sub.ItemName = "计件单价";
                    sub.ItemValue = SubWLDetial["LabourPrice"].ToString();
                    sub.ValueType = ValueTypeEnum.string_1;
                    message.Items.Add(sub);

                    sub = new PBCItem();
                    sub.ItemName = "奖罚类型";
                    sub.ItemValue = SubWLDetial["BusinessTypeName"].ToString();
                    sub.ValueType = ValueTypeEnum.string_1;
                    message.Items.Add(sub);

                    sub = new PBCItem();
                    sub.ItemName = "计件工资";
                    sub.ItemValue = SubWLDetial["Amount"].ToString();
                    sub.ValueType = ValueTypeEnum.string_1;
                    message.Items.Add(sub);

                    detial.Details.Add(message);
                }
            }
            // One entity is always returned. If the query yields no rows, its Details is never
            // assigned inside the loop and stays as the initializer left it.
            result.Add(detial);
            return result;
        }

        /// <summary>
        /// 计算小计与合计
        /// </summary>
        /// <param name="WLDetail">明细记录</param>
        private void GetPBCDetialTotal(List<PBCDetailEntity> WLDetail)
        {
            // An empty list gets no totals entry.
            if (WLDetail.Count > 0)
            {
                PBCDetailEntity WLDataRow = new PBCDetailEntity
                {
                    IsTotal = true,
                    TotalItem = new List<PBCItem>()
                };
                decimal totalValueum = 0;
                //获取任务小计
                var result = WLDetail.Where(t => t.IsTotal.Value == false);
                PBCItem item = new PBCItem();
                item.ItemName = "件数合计";
                // Adds up every item named "计件数量" across all dates and details, treating empty
                // strings from NULL columns as zero. For example, "3.00", "" and "1.50" add up to
                // 4.50.
                item.ItemValue = result.Sum(t => t.Details.Sum(m => m.Items.Sum(n => n.ItemName.Equals("计件数量") && !string.IsNullOrEmpty(n.ItemValue) ? decimal.Parse(n.ItemValue) : decimal.Zero))).ToString();
                item.ValueType = ValueTypeEnum.numeric;
                WLDataRow.TotalItem.Add(item);

                item = new PBCItem();
                item.ItemName = "计件工资";
                item.ItemValue = result.Sum(t => t.Details.Sum(m => m.Items.Sum(n => n.ItemName.Equals("计件工资") && !string.IsNullOrEmpty(n.ItemValue) ? decimal.Parse(n.ItemValue) : decimal.Zero))).ToString();
                item.ValueType = ValueTypeEnum.numeric;
                WLDataRow.TotalItem.Add(item);
                // Only the wage amounts feed totalValueum; the piece count does not.
                totalValueum = totalValueum + decimal.Parse(item.ItemValue);

                item = new PBCItem();
                item.ItemName = "奖罚金额";
                item.ItemValue = result.Sum(t => t.Details.Sum(m => m.Items.Sum(n => n.ItemName.Equals("奖罚金额") && !string.IsNullOrEmpty(n.ItemValue) ? decimal.Parse(n.ItemValue) : decimal.Zero))).ToString();
                item.ValueType = ValueTypeEnum.numeric;
                WLDataRow.TotalItem.Add(item);
                // For example, a 计件工资 total of 120.50 and a 奖罚金额 total of -20.00 give a 工资合计 of
                // 100.50.
                totalValueum = totalValueum + decimal.Parse(item.ItemValue);

                item = new PBCItem();
                item.ItemName = "工资合计";
                item.ItemValue = totalValueum.ToString();
                item.ValueType = ValueTypeEnum.numeric;
                WLDataRow.TotalItem.Add(item);
                // The totals entry is appended as the last element of the caller's list.
                WLDetail.Add(WLDataRow);
            }

        }

    }
}
