/*
 * Business steps for the driver wage settlement voucher. Selection rows are matched to the enabled
 * driver salary rules, data details are priced from the enabled labour price settings, and priced
 * details are folded into body rows with totals. Each rule and price call reloads its settings
 * with Find(""), and the class keeps no state of its own between calls. GetDTOByDataDetails sums
 * whatever Amount each detail carries, such as the one GetLabourPrice writes, so details are
 * priced before they are grouped. Ids are compared through Same, by their string forms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.AA.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.PBC.BP;
using Ufida.T.WL.BE;
using Ufida.T.WL.DTO;

namespace Ufida.T.WL.BP
{
    /// <summary>
    /// 司机工资核算单（WL10）业务处理：增删改审由基类交给BE；司机工资核算规则匹配、工价取价、按数据明细生成表体。
    /// </summary>
    public class LogisticsPieceWageSettleVoucherBP : PBCVoucherBPBase<LogisticsPieceWageSettleVoucher, LogisticsPieceWageSettleVoucherDTO, LogisticsPieceWageSettleVoucherDetailDTO, LogisticsPieceWageSettleVoucherDataDetailDTO>
    {
        /// <summary>未审核的单据可重新取价（IsCanReGet）</summary>
        public Dictionary<string, object> CanReGetLabourPrice(object id)
        {
            // A missing voucher gives false rather than an error, and a null or empty Auditor
            // counts as not audited.
            LogisticsPieceWageSettleVoucherDTO dto = FindById(id);
            return new Dictionary<string, object> { { "IsCanReGet", dto != null && string.IsNullOrEmpty(dto.Auditor) } };
        }

        /// <summary>
        /// 按物流状态、签收异常原因、司机与来源单据日期为每条选单数据找启用的核算规则（指定司机的优先）：
        /// 找到的记下 IsGetMatchedRule 与 RuleSettingPlan；一条也没有时交回 false。
        /// </summary>
        public bool GetDriverSalaryAccountingRuleSetting(List<SelectForLogisticsPieceWageSettleVoucherDTO> dataDTOList, out string errMsg)
        {
            errMsg = string.Empty;
            // Disabled null counts as enabled. OrderBy is stable, so driver-specific rules come
            // first and keep the order Find gave them, followed by the general rules.
            // FirstOrDefault below therefore prefers a rule for the row's driver.
            List<DriverSalaryAccountingRuleSettingDTO> rules = new DriverSalaryAccountingRuleSetting().Find("").Cast<DriverSalaryAccountingRuleSettingDTO>()
                .Where(r => r.Disabled != true).OrderBy(r => r.IdDriver == null ? 1 : 0).ToList();
            bool matched = false;
            foreach (SelectForLogisticsPieceWageSettleVoucherDTO item in dataDTOList)
            {
                // A row with no source date is checked against today. Date drops the time, so a
                // rule whose EndDate is that day still covers the row.
                DateTime date = (item.SourceVoucherDate ?? DateTime.Now).Date;
                // The logistics status must be equal on both sides, so a rule or row with no
                // status never matches. An empty signed reason, null driver or null date bound on
                // the rule accepts any value, and both date bounds are inclusive.
                DriverSalaryAccountingRuleSettingDTO rule = rules.FirstOrDefault(r => Same(r.LogisticsStatus?.Id, item.LogisticsStatus?.Id)
                    && (string.IsNullOrEmpty(r.SignedResason?.Id) || Same(r.SignedResason.Id, item.SignedResason?.Id))
                    && (r.IdDriver == null || Same(r.IdDriver, item.IdPerson))
                    && (r.BeginDate == null || r.BeginDate <= date) && (r.EndDate == null || r.EndDate >= date));
                // Rows with no rule get no flag and keep any values they already had.
                if (rule == null) continue;
                matched = true;
                item.SetDynamicFieldValue("IsGetMatchedRule", true);
                item.SetDynamicFieldValue("RuleSettingPlan", rule);
            }
            // Success needs only one matched row, so errMsg is set only when every row failed.
            if (!matched) errMsg = "无满足物流司机核算规则的数据";
            return matched;
        }

        /// <summary>
        /// 按计件日期、存货、存货分类、客户、客户分类、员工、计件角色、部门、客户地区、收货方式、车辆来源取启用的工价（维度越多越先，维度一样多时指明存货、客户的先于只指其分类的；存货与客户的分类取行上所带档案的，未带时读其档案）：工价与金额（计件数量×工价，两位小数）写到行上；
        /// 取不到工价的行记下 ErrorMsg，此时交回 false。
        /// </summary>
        public bool GetLabourPrice(List<LogisticsPieceWageSettleVoucherDataDetailDTO> dataDetailDTO, out string errMsg)
        {
            errMsg = string.Empty;
            // Prices with more of the ten dimensions filled come first; the dates are not counted.
            // On a tie, each filled inventory or customer adds one and each filled class takes one
            // away. For example, inventory + department scores 1 and inventory class + department
            // scores −1, so the first is tried first.
            List<WarehousingLogisticsPriceSettingDTO> prices = new WarehousingLogisticsPriceSetting().Find("").Cast<WarehousingLogisticsPriceSettingDTO>()
                .Where(p => p.Disabled != true).OrderByDescending(p => new[] { p.IdInventory, p.IdCustomer, p.IdPerson, p.PieceWorkRoleType?.Id, p.IdDepartment, p.IdCustomerDistrict, p.ReceiveMode?.Id, p.TruckSource?.Id, p.IdInventoryClass, p.IdCustomerClass }.Count(v => v != null))
                .ThenByDescending(p => new[] { p.IdInventory, p.IdCustomer }.Count(v => v != null) - new[] { p.IdInventoryClass, p.IdCustomerClass }.Count(v => v != null)).ToList();
            for (int i = 0; i < dataDetailDTO.Count; i++)
            {
                LogisticsPieceWageSettleVoucherDataDetailDTO row = dataDetailDTO[i];
                // A class is read from the archive already on the row. When the row has none, the
                // inventory or partner is fetched, which costs one service call per row.
                object inventoryClass = row.Inventory?.InventoryClass?.ID ?? GetInventoryUnit(row.IdInventory)?.InventoryClass?.ID, customerClass = row.Customer?.PartnerClass?.ID ?? GetPartnerDTO(row.IdCustomer)?.PartnerClass?.ID;
                // Each dimension set on the price must equal the row's value, and a null row value
                // fails that dimension. The customer district on the price is compared with the
                // row's IdDistrict. Both date bounds are inclusive against PieceWageDate.
                WarehousingLogisticsPriceSettingDTO price = prices.FirstOrDefault(p => (p.IdInventory == null || Same(p.IdInventory, row.IdInventory))
                    && (p.IdCustomer == null || Same(p.IdCustomer, row.IdCustomer)) && (p.IdPerson == null || Same(p.IdPerson, row.IdPerson))
                    && (p.PieceWorkRoleType?.Id == null || Same(p.PieceWorkRoleType.Id, row.PieceWorkRoleType?.Id))
                    && (p.IdDepartment == null || Same(p.IdDepartment, row.IdDepartment)) && (p.IdCustomerDistrict == null || Same(p.IdCustomerDistrict, row.IdDistrict))
                    && (p.ReceiveMode?.Id == null || Same(p.ReceiveMode.Id, row.ReceiveMode?.Id)) && (p.TruckSource?.Id == null || Same(p.TruckSource.Id, row.TruckSource?.Id))
                    && (p.IdInventoryClass == null || Same(p.IdInventoryClass, inventoryClass)) && (p.IdCustomerClass == null || Same(p.IdCustomerClass, customerClass))
                    && (p.BeginDate == null || p.BeginDate <= row.PieceWageDate) && (p.EndDate == null || p.EndDate >= row.PieceWageDate));
                if (price == null)
                {
                    // The message uses the 1-based row number, so i = 2 gives 第3行未取到工价. The loop
                    // goes on, and that row keeps its old price and amount.
                    row.SetDynamicFieldValue("ErrorMsg", string.Format("第{0}行未取到工价", i + 1));
                    errMsg += row.GetDynamicFieldValue("ErrorMsg") + ";";
                    continue;
                }
                row.LabourPrice = price.LabourPrice;
                // A null quantity or price counts as 0. Decimal rounding goes to even at the
                // midpoint, so 3 × 1.115 = 3.345 becomes 3.34.
                row.Amount = Math.Round((row.PieceQuantity ?? 0m) * (price.LabourPrice ?? 0m), 2);
            }
            // Returns true only when every row got a price.
            return errMsg.Length == 0;
        }

        /// <summary>数据明细按（计件日期、员工、部门）归入表体行，合计计件数量、金额与单据工资合计，重排行号</summary>
        public LogisticsPieceWageSettleVoucherDTO GetDTOByDataDetails(LogisticsPieceWageSettleVoucherDTO dto, IList<LogisticsPieceWageSettleVoucherDataDetailDTO> dataDetails, bool IsGetLabourPriceByWLAloneUseLabourPrice = false)
        {
            // Person and department ids are keyed by their string forms, so equal ids of different
            // boxed types group together. A null id becomes an empty string and groups with "".
            foreach (var group in dataDetails.GroupBy(d => new { d.PieceWageDate, Person = Convert.ToString(d.IdPerson), Department = Convert.ToString(d.IdDepartment) }))
            {
                // An existing body row with the same key is reused, so a second call adds to it
                // instead of creating a duplicate.
                LogisticsPieceWageSettleVoucherDetailDTO detail = dto.Details.FirstOrDefault(d => d.PieceWageDate == group.Key.PieceWageDate
                    && Convert.ToString(d.IdPerson) == group.Key.Person && Convert.ToString(d.IdDepartment) == group.Key.Department);
                if (detail == null)
                {
                    LogisticsPieceWageSettleVoucherDataDetailDTO first = group.First();
                    detail = new LogisticsPieceWageSettleVoucherDetailDTO { PieceWageDate = first.PieceWageDate, IdPerson = first.IdPerson, Person = first.Person, IdDepartment = first.IdDepartment, Department = first.Department };
                    // New marks the body row for insert when the voucher is saved.
                    detail.Status = Ufida.T.EAP.Domains.DTOStatus.New;
                    dto.Details.Add(detail);
                }
                group.ToList().ForEach(d => detail.DataDetails.Add(d));
                // Totals cover the details the row already held plus the new ones; null quantities
                // and amounts are skipped.
                detail.PieceQuantity = detail.DataDetails.Sum(d => d.PieceQuantity);
                detail.Amount = detail.DataDetails.Sum(d => d.Amount);
            }
            // Includes the body rows that existed before this call.
            dto.WageTotal = dto.Details.Sum(t => t.Amount);
            for (int i = 0; i < dto.Details.Count; i++)
            {
                // Codes are zero-based and four digits long: the first row gets 0000 and the
                // eleventh gets 0010. Data detail codes restart at 0000 within each body row.
                dto.Details[i].Code = i.ToString().PadLeft(4, '0');
                for (int j = 0; j < dto.Details[i].DataDetails.Count; j++)
                    dto.Details[i].DataDetails[j].Code = j.ToString().PadLeft(4, '0');
            }
            return dto;
        }

        /// <summary>存货（及其计量单位）</summary>
        public InventoryDTO GetInventoryUnit(object id)
        {
            return ServiceFactory.getService<IInventoryService>().FindById(id);
        }

        /// <summary>员工所属部门</summary>
        public DepartmentDTO GetPersonDepartment(object personId)
        {
            // A person that is not found gives null instead of throwing.
            return ServiceFactory.getService<IPersonService>().FindById(personId)?.Department;
        }

        public PartnerDTO GetPartnerDTO(object id)
        {
            return ServiceFactory.getService<IPartnerService>().FindById(id);
        }

        private static bool Same(object a, object b)
        {
            // Two nulls are not treated as equal. 5 and "5" match because their string forms are
            // compared.
            return a != null && b != null && Convert.ToString(a) == Convert.ToString(b);
        }
    }
}
