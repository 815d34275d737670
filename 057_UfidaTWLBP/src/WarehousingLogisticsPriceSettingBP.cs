/*
 * Supplies the warehousing and logistics labour-price variant of the generic price-setting
 * business process by fixing its module, template, DTO, table and business codes, a column list
 * for reading records, and a schema plus row filler for bulk import. GetBulkTable builds an empty
 * table and SetDataTableValue adds one row to a table of that shape per DTO, numbering each row's
 * IdentifyCode upward from a stored serial number. PrepareDto fills in the piece unit from the
 * chosen inventory, and the remaining overrides either return fixed strings or pass straight
 * through to the base class.
 */
using System;
using System.Collections.Generic;
using Ufida.T.PBC.BP;
using Ufida.T.WL.DTO;
using Ufida.T.WL.BE;
using Ufida.T.PBC.DTO;
using Ufida.T.WL.Interface;
using Ufida.T.PBC.Interface;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Aop;
using System.Data;
using Ufida.T.EAP.Interface;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.DTO.Interface;

namespace Ufida.T.WL.BP
{
    /// <summary>
    /// Binds the generic price-setting base to this entity, its DTO and its dimension list type,
    /// and fills in only the pieces that differ for this price table.
    /// </summary>
    public class WarehousingLogisticsPriceSettingBP : PriceSettingBP<WarehousingLogisticsPriceSetting, WarehousingLogisticsPriceSettingDTO, WarehousingLogisticsPriceSettingWeiDuList>
    {
        /// <summary>
        /// Returned by GetModleCode and also used as the subsystem value in GetScenarioParm, so
        /// both report the same module.
        /// </summary>
        private string modleCode = "WL";
        private string templateName = "WarehousingLogisticsPriceSetting";
        private string dtoName = "WarehousingLogisticsPriceSettingDTO";
        private string tableName = "WL_WarehousingLogisticsPriceSetting";
        /// <summary>
        /// Returned by GetBizCode and also passed as the module value in GetScenarioParm.
        /// </summary>
        private string bizCode = "WL40";
        /// <summary>
        /// Names the column that holds the price amount; the same LabourPrice name appears in the
        /// select list, the bulk table schema and the DTO property copied in SetDataTableValue.
        /// </summary>
        private string valueFieldName = "LabourPrice";

        /// <summary>
        /// Holds only the column list, with no SELECT keyword or FROM clause, so any query built
        /// from it must define every table alias it uses: WarehousingLogisticsPriceSettingDTO,
        /// PieceWorkRoleType, InventoryClass, Inventory, Unit, Department, Person, TruckSource,
        /// CustomerClass, Customer, CustomerDistrict, ReceiveMode and VoucherState. Joined columns
        /// are aliased as Entity_Field, and VoucherState_name is worked out in SQL from the state
        /// code rather than read from a name column.
        /// </summary>
        private string defaultSelectSql = @" [WarehousingLogisticsPriceSettingDTO].id                         AS ID
            ,[WarehousingLogisticsPriceSettingDTO].[Code]                     AS [Code]
            ,[WarehousingLogisticsPriceSettingDTO].[Name]                     AS [Name]                
            ,[WarehousingLogisticsPriceSettingDTO].[Ts]                       AS [Ts]
            ,[WarehousingLogisticsPriceSettingDTO].[Updated]                  AS [Updated]
            ,[WarehousingLogisticsPriceSettingDTO].[UpdatedBy]                AS [UpdatedBy]
            ,[WarehousingLogisticsPriceSettingDTO].[CreatedTime]              AS [CreatedTime]
            ,[WarehousingLogisticsPriceSettingDTO].[IdentifyCode]             AS [IdentifyCode]
            ,[WarehousingLogisticsPriceSettingDTO].[PieceWorkRoleType]        AS [PieceWorkRoleType]
            ,[WarehousingLogisticsPriceSettingDTO].[IdInventoryClass]         AS [IdInventoryClass]
            ,[WarehousingLogisticsPriceSettingDTO].[IdInventory]              AS [IdInventory]
            ,[WarehousingLogisticsPriceSettingDTO].[IdDepartment]             AS [IdDepartment]
            ,[WarehousingLogisticsPriceSettingDTO].[IdPerson]                 AS [IdPerson]
            ,[WarehousingLogisticsPriceSettingDTO].[TruckSource]              AS [TruckSource]
            ,[WarehousingLogisticsPriceSettingDTO].[IdCustomerClass]          AS [IdCustomerClass]
            ,[WarehousingLogisticsPriceSettingDTO].[IdCustomer]               AS [IdCustomer]
            ,[WarehousingLogisticsPriceSettingDTO].[IdCustomerDistrict]       AS [IdCustomerDistrict]
            ,[WarehousingLogisticsPriceSettingDTO].[ReceiveMode]              AS [ReceiveMode]
            ,[WarehousingLogisticsPriceSettingDTO].[CustomerPricePresetDimension] AS [CustomerPricePresetDimension]

            ,[WarehousingLogisticsPriceSettingDTO].[BeginDate]                AS [BeginDate]
            ,[WarehousingLogisticsPriceSettingDTO].[EndDate]                  AS [EndDate]
            ,[WarehousingLogisticsPriceSettingDTO].[IdUnit]                   AS [IdUnit]
            ,[WarehousingLogisticsPriceSettingDTO].[LabourPrice]              AS [LabourPrice]
            ,[WarehousingLogisticsPriceSettingDTO].[Memo]                     AS [Memo]
            ,[WarehousingLogisticsPriceSettingDTO].[Disabled]                 AS [Disabled]
            ,[WarehousingLogisticsPriceSettingDTO].[Maker]                    AS [Maker]
            ,[WarehousingLogisticsPriceSettingDTO].[MakerId]                  AS [MakerId]
            ,[WarehousingLogisticsPriceSettingDTO].[MadeDate]                 AS [MadeDate]
            ,[WarehousingLogisticsPriceSettingDTO].[VoucherState]             AS [VoucherState]
            ,[WarehousingLogisticsPriceSettingDTO].[Auditor]                  AS [Auditor]
            ,[WarehousingLogisticsPriceSettingDTO].[AuditorId]                AS [AuditorId]
            ,[WarehousingLogisticsPriceSettingDTO].[AuditedDate]              AS [AuditedDate]
            ,[WarehousingLogisticsPriceSettingDTO].[LatestModifiedDate]       AS [LatestModifiedDate]
            
            ,[PieceWorkRoleType].ID                             AS PieceWorkRoleType_id
            ,[PieceWorkRoleType].Name                           AS PieceWorkRoleType_name
            ,[PieceWorkRoleType].Code                           AS PieceWorkRoleType_code
            ,[InventoryClass].[name]                            AS InventoryClass_Name
            ,[InventoryClass].[id]                              AS InventoryClass_ID
            ,[InventoryClass].[code]                            AS InventoryClass_Code
            ,[Inventory].[name]                                 AS Inventory_Name
            ,[Inventory].[id]                                   AS Inventory_ID
            ,[Inventory].[code]                                 AS Inventory_Code
            ,[WarehousingLogisticsPriceSettingDTO].freeItem0    AS freeItem0
            ,[WarehousingLogisticsPriceSettingDTO].freeItem1    AS freeItem1
            ,[WarehousingLogisticsPriceSettingDTO].freeItem2    AS freeItem2
            ,[WarehousingLogisticsPriceSettingDTO].freeItem3    AS freeItem3
            ,[WarehousingLogisticsPriceSettingDTO].freeItem4    AS freeItem4
            ,[WarehousingLogisticsPriceSettingDTO].freeItem5    AS freeItem5
            ,[WarehousingLogisticsPriceSettingDTO].freeItem6    AS freeItem6
            ,[WarehousingLogisticsPriceSettingDTO].freeItem7    AS freeItem7
            ,[WarehousingLogisticsPriceSettingDTO].freeItem8    AS freeItem8
            ,[WarehousingLogisticsPriceSettingDTO].freeItem9    AS freeItem9
            ,[Inventory].[ControlRangeFreeitem0]                AS Inventory_ControlRangeFreeitem0
            ,[Inventory].[ControlRangeFreeitem1]                AS Inventory_ControlRangeFreeitem1
            ,[Inventory].[ControlRangeFreeitem2]                AS Inventory_ControlRangeFreeitem2
            ,[Inventory].[ControlRangeFreeitem3]                AS Inventory_ControlRangeFreeitem3
            ,[Inventory].[ControlRangeFreeitem4]                AS Inventory_ControlRangeFreeitem4
            ,[Inventory].[ControlRangeFreeitem5]                AS Inventory_ControlRangeFreeitem5
            ,[Inventory].[ControlRangeFreeitem6]                AS Inventory_ControlRangeFreeitem6
            ,[Inventory].[ControlRangeFreeitem7]                AS Inventory_ControlRangeFreeitem7
            ,[Inventory].[ControlRangeFreeitem8]                AS Inventory_ControlRangeFreeitem8
            ,[Inventory].[ControlRangeFreeitem9]                AS Inventory_ControlRangeFreeitem9
            ,[Inventory].[DefaultFreeItem0]                     AS Inventory_DefaultFreeItem0
            ,[Inventory].[DefaultFreeItem1]                     AS Inventory_DefaultFreeItem1
            ,[Inventory].[DefaultFreeItem2]                     AS Inventory_DefaultFreeItem2
            ,[Inventory].[DefaultFreeItem3]                     AS Inventory_DefaultFreeItem3
            ,[Inventory].[DefaultFreeItem4]                     AS Inventory_DefaultFreeItem4
            ,[Inventory].[DefaultFreeItem5]                     AS Inventory_DefaultFreeItem5
            ,[Inventory].[DefaultFreeItem6]                     AS Inventory_DefaultFreeItem6
            ,[Inventory].[DefaultFreeItem7]                     AS Inventory_DefaultFreeItem7
            ,[Inventory].[DefaultFreeItem8]                     AS Inventory_DefaultFreeItem8
            ,[Inventory].[DefaultFreeItem9]                     AS Inventory_DefaultFreeItem9
            ,[Inventory].Userfreeitem0                          AS Inventory_Userfreeitem0
            ,[Inventory].Userfreeitem1                          AS Inventory_Userfreeitem1
            ,[Inventory].Userfreeitem2                          AS Inventory_Userfreeitem2
            ,[Inventory].Userfreeitem3                          AS Inventory_Userfreeitem3
            ,[Inventory].Userfreeitem4                          AS Inventory_Userfreeitem4
            ,[Inventory].Userfreeitem5                          AS Inventory_Userfreeitem5
            ,[Inventory].Userfreeitem6                          AS Inventory_Userfreeitem6
            ,[Inventory].Userfreeitem7                          AS Inventory_Userfreeitem7
            ,[Inventory].Userfreeitem8                          AS Inventory_Userfreeitem8
            ,[Inventory].Userfreeitem9                          AS Inventory_Userfreeitem9

            ,[Unit].[name]                                      AS Unit_Name
            ,[Unit].[id]                                        AS Unit_ID
            ,[Unit].[code]                                      AS Unit_Code
            ,[Department].[name]                                AS Department_Name
            ,[Department].[id]                                  AS Department_ID
            ,[Department].[code]                                AS Department_Code
            ,[Person].[name]                                    AS Person_Name
            ,[Person].[id]                                      AS Person_ID
            ,[Person].[code]                                    AS Person_Code
            ,[TruckSource].[name]                               AS TruckSource_Name
            ,[TruckSource].[id]                                 AS TruckSource_ID
            ,[TruckSource].[code]                               AS TruckSource_Code
            ,[CustomerClass].[name]                             AS CustomerClass_Name
            ,[CustomerClass].[id]                               AS CustomerClass_ID
            ,[CustomerClass].[code]                             AS CustomerClass_Code
            ,[Customer].[name]                                  AS Customer_Name
            ,[Customer].[id]                                    AS Customer_ID
            ,[Customer].[code]                                  AS Customer_Code
            ,[CustomerDistrict].[name]                          AS CustomerDistrict_Name
            ,[CustomerDistrict].[id]                            AS CustomerDistrict_ID
            ,[CustomerDistrict].[code]                          AS CustomerDistrict_Code
            ,[ReceiveMode].[name]                               AS ReceiveMode_Name
            ,[ReceiveMode].[id]                                 AS ReceiveMode_ID
            ,[ReceiveMode].[code]                               AS ReceiveMode_Code

            ,[VoucherState].ID                                  AS VoucherState_id
            ,CASE [VoucherState].Code WHEN '00' THEN '未审' WHEN '01' THEN '已审' END       AS VoucherState_name
            ,[VoucherState].Code                                AS VoucherState_code
            ";

        /// <summary>
        /// Returns the module code, which matches the subsystem value that GetScenarioParm reports.
        /// </summary>
        public override string GetModleCode()
        {
            return this.modleCode;
        }

        public override string GetTemplateName()
        {
            return this.templateName;
        }

        /// <summary>
        /// Returns the DTO name, which is also the table alias used for the main record throughout
        /// the select list.
        /// </summary>
        public override string GetDtoName()
        {
            return this.dtoName;
        }

        /// <summary>
        /// Returns the physical table name; SetDataTableValue writes the same name as a literal in
        /// its serial-number query, so a rename has to change both.
        /// </summary>
        public override string GetTableName()
        {
            return this.tableName;
        }

        public override string GetBizCode()
        {
            return this.bizCode;
        }

        /// <summary>
        /// Returns the column list as it stands; it has no leading SELECT and is not a complete
        /// statement.
        /// </summary>
        public override string GetDefaultSelectSql()
        {
            return this.defaultSelectSql;
        }

        public override string GetValueFieldName()
        {
            return this.valueFieldName;
        }

        /// <summary>
        /// Adds no checks of its own; it delegates all validation of a single DTO to the base
        /// class.
        /// </summary>
        public override void CheckData(WarehousingLogisticsPriceSettingDTO dto)
        {
            base.CheckData(dto);
        }

        /// <summary>
        /// Adds no checks of its own; batch validation of the dimension list is left entirely to
        /// the base class.
        /// </summary>
        public override void BatchCheckData(WarehousingLogisticsPriceSettingWeiDuList PriceSettingWeiDuList)
        {
            base.BatchCheckData(PriceSettingWeiDuList);
        }
        #region 批量导入相关
        public override DataTable GetBulkTable()
        {
            // Has 31 columns, each one filled by SetDataTableValue; id and Ts are not among them,
            // even though the select list reads them. A column name written in SetDataTableValue
            // but missing here makes the DataRow indexer throw, so the two methods must be changed
            // together.
            DataTable dt = new DataTable
            {
                Columns =
                        {
                            {"Code", typeof(String)},
                            {"Name", typeof(String)},
                            {"Updated", typeof(DateTime)},
                            {"UpdatedBy", typeof(String)},
                            {"CreatedTime", typeof(DateTime)},
                            {"IdentifyCode", typeof(int)},
                            {"PieceWorkRoleType", typeof(int)},
                            {"IdInventoryClass", typeof(int)},
                            {"IdInventory", typeof(int)},
                            {"IdUnit", typeof(int)},
                            {"IdDepartment", typeof(int)},
                            {"IdPerson", typeof(int)},
                            {"TruckSource", typeof(int)},
                            {"IdCustomerClass", typeof(int)},
                            {"IdCustomer", typeof(int)},
                            {"IdCustomerDistrict", typeof(int)},
                            {"ReceiveMode", typeof(int)},
                            {"CustomerPricePresetDimension", typeof(String)},
                            {"BeginDate", typeof(DateTime)},
                            {"EndDate", typeof(DateTime)},
                            {"LabourPrice", typeof(decimal)},
                            {"Memo", typeof(String)},
                            {"Disabled", typeof(int)},
                            {"Maker", typeof(String)},
                            {"MakerId", typeof(int)},
                            {"MadeDate", typeof(DateTime)},
                            {"VoucherState", typeof(int)},
                            {"Auditor", typeof(String)},
                            {"AuditorId", typeof(int)},
                            {"AuditedDate", typeof(DateTime)},
                            {"LatestModifiedDate", typeof(DateTime)},
                        }
            };
            // The table comes back with a schema and no rows; SetDataTableValue adds the rows.
            return dt;
        }

        public override void SetDataTableValue(out int MaxIdentifyCode, IList<WarehousingLogisticsPriceSettingDTO> dtoList, DataTable sqlBulkTable)
        {
            // Reads the current serial number for IdentifyCode on this table from
            // PBC_SerialNumber; the result is the last number in use, not the next free one.
            string maxIdentifyCodeSql = @" SELECT Number FROM PBC_SerialNumber WHERE TableName = 'WL_WarehousingLogisticsPriceSetting' AND ColumnName = 'IdentifyCode'";
            // If the value's text is not an integer, TryParse sets MaxIdentifyCode to 0, so
            // numbering then starts at 1. The out value ends as the last number assigned, letting
            // the caller see the new highest code.
            int.TryParse(DBSessionFactory.getDBSession().findValue(maxIdentifyCodeSql).ToString(), out MaxIdentifyCode);
            foreach (var dto in dtoList)
            {
                // Incrementing before the row is built gives the first DTO the stored number plus
                // one. For example, a stored 120 and three DTOs give IdentifyCode values 121, 122
                // and 123, and MaxIdentifyCode ends at 123.
                MaxIdentifyCode++;
                // NewRow uses the table's schema, but the row does not belong to the table until
                // Rows.Add at the end of the loop body.
                var tR = sqlBulkTable.NewRow();
                //编码规则为空，编码就为空
                tR["Code"] = System.DBNull.Value;
                //名称规则为空，名称就为空
                tR["Name"] = System.DBNull.Value;
                //ts
                tR["Updated"] = DateTime.Now;
                // UpdatedBy takes the user name, while Maker further down takes the person name
                // and MakerId the user ID, so the two name columns can hold different text for the
                // same user.
                tR["UpdatedBy"] = BusinessContext.Current.UserInfo.UserName;
                // Each DateTime.Now call is made separately, so Updated, CreatedTime, MadeDate and
                // LatestModifiedDate within one row can differ slightly.
                tR["CreatedTime"] = DateTime.Now;
                //唯一标识
                tR["IdentifyCode"] = MaxIdentifyCode;
                // For the lookup-object fields (PieceWorkRoleType, TruckSource, ReceiveMode), the
                // null-conditional ?.Id yields null when the object is missing rather than
                // throwing, and DBNull.Value is passed to GetValueToDBValue as the alternative
                // value.
                tR["PieceWorkRoleType"] = GetValueToDBValue(dto.PieceWorkRoleType?.Id,DBNull.Value);
                // Plain ID fields are passed as they are, each with DBNull.Value as the
                // alternative value.
                tR["IdInventoryClass"] = GetValueToDBValue(dto.IdInventoryClass,DBNull.Value);
                tR["IdInventory"] = GetValueToDBValue(dto.IdInventory,DBNull.Value);
                tR["IdUnit"] = GetValueToDBValue(dto.IdUnit, DBNull.Value);
                tR["IdDepartment"] = GetValueToDBValue(dto.IdDepartment, DBNull.Value);
                tR["IdPerson"] = GetValueToDBValue(dto.IdPerson, DBNull.Value);
                tR["TruckSource"] = GetValueToDBValue(dto.TruckSource?.Id, DBNull.Value);
                tR["IdCustomerClass"] = GetValueToDBValue(dto.IdCustomerClass, DBNull.Value);
                tR["IdCustomer"] = GetValueToDBValue(dto.IdCustomer, DBNull.Value);
                tR["IdCustomerDistrict"] = GetValueToDBValue(dto.IdCustomerDistrict, DBNull.Value);
                tR["ReceiveMode"] = GetValueToDBValue(dto.ReceiveMode?.Id, DBNull.Value);
                tR["CustomerPricePresetDimension"] = GetValueToDBValue(dto.CustomerPricePresetDimension, DBNull.Value);
                // Dates that are null, or earlier than the smallest SQL Server datetime (1 January
                // 1753), are stored as DBNull; a default DateTime.MinValue of year 1, for
                // instance, becomes DBNull rather than a value SQL Server would reject.
                tR["BeginDate"] = dto.BeginDate == null || dto.BeginDate < System.Data.SqlTypes.SqlDateTime.MinValue.Value ? DBNull.Value : (object)dto.BeginDate;
                // EndDate follows the same rule as BeginDate.
                tR["EndDate"] = dto.EndDate == null || dto.EndDate < System.Data.SqlTypes.SqlDateTime.MinValue.Value ? DBNull.Value : (object)dto.EndDate;
                tR["LabourPrice"] = GetValueToDBValue(dto.LabourPrice, DBNull.Value);
                tR["Memo"] = GetValueToDBValue(dto.Memo, DBNull.Value);
                // Every imported row starts enabled, with Disabled set to 0.
                tR["Disabled"] = 0;
                tR["Maker"] = BusinessContext.Current.UserInfo.PersonName;
                tR["MakerId"] = BusinessContext.Current.UserInfo.UserID;
                tR["MadeDate"] = DateTime.Now;
                // Looks up the VoucherState enum item whose code is "00", which the CASE in the
                // select list shows as the first of its two labels, so imported rows start in the
                // unaudited state. The service is fetched and queried again for each row.
                tR["VoucherState"] = ServiceFactory.getService<IEnumService>().GetEnumItembyCode("VoucherState", "00").Id;
                // Auditor is an empty string rather than DBNull, while AuditorId and AuditedDate
                // are DBNull, so an unaudited row is recognised by its ID and date, not by the
                // name.
                tR["Auditor"] = string.Empty;
                tR["AuditorId"] = DBNull.Value;
                tR["AuditedDate"] = DBNull.Value;
                tR["LatestModifiedDate"] = DateTime.Now;
                // Only here is the filled row added to the table passed in; a row that is skipped
                // or fails before this line is never added.
                sqlBulkTable.Rows.Add(tR);
            }
        }
        #endregion
        /// <summary>
        /// The base preparation runs first, so any unit fields it sets are then overwritten by the
        /// lookup below whenever an inventory is chosen.
        /// </summary>
        public override void PrepareDto(WarehousingLogisticsPriceSettingDTO dto)
        {
            base.PrepareDto(dto);
            // With no inventory, Unit and IdUnit are left as the base preparation left them.
            if (dto.IdInventory != null)
            {
                //获取单位
                var pbcCommonService = ServiceFactory.getService<IPBCCommon>();
                // Asks the common PBC service for the inventory's piece unit, passing the
                // inventory ID as a string.
                dto.Unit = pbcCommonService.GetPieceUnitByInventory(dto.IdInventory.ToString());
                // Keeps IdUnit in step with the Unit object just loaded, because the bulk table
                // and the select list both go by IdUnit.
                dto.IdUnit = dto.Unit.ID;
            }
        }
        /// <summary>
        /// Returns exactly the result of the base inventory and inventory-class check; no other
        /// rule decides whether a DTO may be batch inserted.
        /// </summary>
        public override bool CheckInsertForBatchInsert(WarehousingLogisticsPriceSettingDTO dto)
        {
            //校验存货和存货分类
            if (!base.CheckInvAndClass(dto.IdInventory, dto.IdInventoryClass))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fills the three ref parameters with fixed values: subsystem "WL" from modleCode, module
        /// "WL40" from bizCode, and scenario "FindDetail".
        /// </summary>
        protected override void GetScenarioParm(ref string subSystem, ref string module, ref string scenario)
        {
            subSystem = modleCode;
            module = bizCode;
            scenario = "FindDetail";
        }

    }
}
