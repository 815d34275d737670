/*
 * Serves project storage vouchers (type code ME27, module ME) and lists service items for
 * selection. Each lookup override loads the voucher through the base template, then fills its
 * reference properties through SyncReferenceHelper. FindFirst, FindLast, FindNext and FindPrevious
 * skip that step when the result is null. The two list methods build SQL text by hand, run it on a
 * session from DBSessionFactory, and map each DataRow into ServiceProjectPackage or ServiceProject
 * objects. A numeric store ID switches the unit price to that store's own retail price.
 */
using Ufida.T.AA.DR.DTO;
using Ufida.T.BAP.BusinessApplication.Voucher;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Rest;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Ufida.T.EAP.Dal;
using Ufida.T.ME.DTO;
using Ufida.T.EAP.Aop;
using Ufida.T.ME.DTO.MemberMBDTO;
using Ufida.T.DR.Base;

namespace Ufida.T.ME.BE
{
    public class ProjectStorage : BusinessVoucherTemplate<ProjectStorageVoucherDTO>
    {
        /// <summary>
        /// The type code and module identify this voucher to the template base.
        /// </summary>
        public override string VoucherTypeCode { get { return "ME27"; } }
        public override string Module { get { return "ME"; } }

        public override ProjectStorageVoucherDTO FindById(object id)
        {
            ServiceFactory.getService();
            ProjectStorageVoucherDTO voucherDTO = base.FindById(id);
            // The null second argument means there is no earlier version of the voucher to fill
            // alongside the loaded one.
            SyncReferenceHelper.SyncReferenceProperty(voucherDTO, null);
            return voucherDTO;
        }

        public override ProjectStorageVoucherDTO FindByIdNoAuth(object id)
        {
            // Same flow as FindById, but the load goes through the base lookup named NoAuth.
            ProjectStorageVoucherDTO voucherDTO = base.FindByIdNoAuth(id);
            SyncReferenceHelper.SyncReferenceProperty(voucherDTO, null);
            return voucherDTO;
        }

        public override ProjectStorageVoucherDTO FindFirst(out int totalCount, ProjectStorageVoucherDTO dto, string whereOql, int standandLevel)
        {
            ProjectStorageVoucherDTO voucherDTO = base.FindFirst(out totalCount, dto, whereOql, standandLevel);
            // The navigation result can be null, so the references are synced only on a real
            // voucher; totalCount comes straight from the base.
            if (voucherDTO != null)
            {
                SyncReferenceHelper.SyncReferenceProperty(voucherDTO, null);
            }
            return voucherDTO;
        }

        public override ProjectStorageVoucherDTO FindLast(out int totalCount, ProjectStorageVoucherDTO dto, string whereOql, int standandLevel)
        {
            ProjectStorageVoucherDTO voucherDTO = base.FindLast(out totalCount, dto, whereOql, standandLevel);
            if (voucherDTO != null)
            {
                SyncReferenceHelper.SyncReferenceProperty(voucherDTO, null);
            }
            return voucherDTO;
        }

        public override ProjectStorageVoucherDTO FindNext(out int totalCount, ProjectStorageVoucherDTO dto, out int currentIndex, string whereOql, int standandLevel)
        {
            // totalCount and currentIndex come from the base unchanged; only the returned voucher
            // gets its references filled.
            ProjectStorageVoucherDTO voucherDTO = base.FindNext(out totalCount, dto, out currentIndex, whereOql, standandLevel);
            if (voucherDTO != null)
            {
                SyncReferenceHelper.SyncReferenceProperty(voucherDTO, null);
            }
            return voucherDTO;
        }

        public override ProjectStorageVoucherDTO FindPrevious(out int totalCount, ProjectStorageVoucherDTO dto, out int currentIndex, string whereOql, int standandLevel)
        {
            ProjectStorageVoucherDTO voucherDTO = base.FindPrevious(out totalCount, dto, out currentIndex, whereOql, standandLevel);
            if (voucherDTO != null)
            {
                SyncReferenceHelper.SyncReferenceProperty(voucherDTO, null);
            }
            return voucherDTO;
        }
        /// <summary>
        /// Adds no behaviour beyond the base hook.
        /// </summary>
        protected override void OnCreated()
        {
            base.OnCreated();
        }

        protected override void OnUpdated()
        {
            base.OnUpdated();
        }
        
        /// <summary>
        /// 获取服务项目包及包内明细
        /// </summary>
        public IList<ServiceProjectPackage> GetServiceProjectPackageAndDetail(DataRangeEnum DataSource, string Condition = null,string IdStore = "")
        {
            // Result list, holding each package once with its project lines attached.
            List<ServiceProjectPackage> projectPackageList = new List<ServiceProjectPackage>();
            DBSession session = DBSessionFactory.getDBSession();
            string whereCondition = " 1=1 ";

            // 可用 keeps only enabled packages (Disabled = 0), 不可用 only disabled ones, and 全部 adds
            // no filter. In every case the WHERE clause starts from the always-true 1=1 that later
            // AND terms attach to.
            switch (DataSource)
            {
                case DataRangeEnum.可用:
                    whereCondition += " AND spp.Disabled =0";
                    break;
                case DataRangeEnum.不可用:
                    whereCondition += " AND spp.Disabled =1";
                    break;
                case DataRangeEnum.全部:
                    break;
            }
            if (string.IsNullOrEmpty(Condition) == false)
            {
                // The name filter is a substring match. Single quotes are doubled, so a search for
                // tea's becomes 'tea''s' inside the SQL literal.
                whereCondition += string.Format(" AND spp.Name like '%{0}%'", Condition.Trim().Replace("'", "''"));
            }

            // Placeholder {0} takes the WHERE text, {1} an optional extra join and {2} the store
            // price column. The left joins give one row per package line; a package with no lines
            // still gives one row whose project columns are NULL. ProjectPrice prefers the {2}
            // value when it is non-empty, then the inventory retail price for the retail unit.
            string orderBy = @"SELECT spp.ID AS PackageID,spp.Name  AS PackageName,spp.Code AS PackageCode,spp.ValidPeriod AS PackageValidPeriod,spp.IsLimit AS PackageIsLimit,spp.Price AS PackagePrice,spp.[Disabled] AS PackageDisabled, sp.ID AS ProjectID,sp.Name AS ProjectName,sp.Code AS ProjectCode,sp.ServiceFee AS ProjectServiceFee,sp.ServicerPerfRate AS ProjectServicerPerfRate,sp.SalesmanPerfRate AS ProjectSalesmanPerfRate,sp.IsIntegral AS ProjectIsIntegral,sp.ValidPeriod AS ProjectValidPeriod,sppb.PackageQuantity   AS ProjectQuantity,(CASE WHEN ISNULL({2},'')!= '' THEN {2}  WHEN [ip].retailPriceNew IS NOT null THEN [ip].retailPriceNew ELSE NULL END)  AS ProjectPrice
                FROM AA_ServiceProjectPackage spp
                LEFT JOIN AA_ServiceProjectPackage_b sppb ON sppb.idPackage = spp.id
                LEFT JOIN AA_ServiceProject sp  ON sp.id = sppb.idServiceProject
                LEFT JOIN dbo.AA_Inventory ai  ON ai.id = sp.idinventory 
                LEFT JOIN dbo.AA_InventoryPrice [ip] ON [ip].idinventory = sp.IdInventory AND ai.idUnitByRetail=[ip].idunit
                {1}
                WHERE  {0}";
            string strJoin = "";
            string projectUnit = "";
            int storeId;
            // Only an IdStore that parses as an integer adds the store price join, and the parsed
            // number, not the raw text, goes into the SQL. Otherwise strJoin and projectUnit stay
            // empty strings.
            if (!string.IsNullOrEmpty(IdStore) && int.TryParse(IdStore.Trim(), out storeId))
            {
                strJoin = string.Format("LEFT JOIN dbo.AA_StoreInventoryPrice sip ON sip.idinventory = sp.IdInventory AND sip.idstore={0} AND ai.idUnitByRetail=sip.idunit", storeId);
                projectUnit = "sip.StoreRetailPrice";
            }

            // All three placeholders are filled in one Format call, and the returned DataTable
            // holds the rows mapped below.
            var dataTable = session.findTable(string.Format(orderBy, whereCondition, strJoin, projectUnit)).DataTable;
            foreach (DataRow dataRow in dataTable.Rows)
            {
                ServiceProjectPackage projectPackage = new ServiceProjectPackage();
                // A package's header columns repeat on every row of that package, so the package
                // object is built and added only on the first row with that ID. For example,
                // package 7 with projects 11 and 12 gives two rows. The first row adds package 7
                // and project 11; the second only adds project 12.
                projectPackage.ID = SafeConvert.SafeInt(dataRow["PackageID"], 0);
                if (!projectPackageList.Exists(t=>t.ID ==projectPackage.ID))
                {
                    projectPackage.Name = SafeConvert.SafeString(dataRow["PackageName"], "");
                    projectPackage.Code = SafeConvert.SafeString(dataRow["PackageCode"], "");
                    projectPackage.ValidPeriod = SafeConvert.SafeInt(dataRow["PackageValidPeriod"], null);
                    // IsLimit follows the stored flag: a stored 1 gives true and any other value
                    // gives false.
                    projectPackage.IsLimit = dataRow["PackageIsLimit"].ToString().Trim().Equals("1");
                    projectPackage.Price = SafeConvert.SafeDecimal(dataRow["PackagePrice"], null);
                    projectPackage.Disabled = dataRow["PackageDisabled"].ToString().Trim().Equals("1");
                    projectPackageList.Add(projectPackage);
                }

                // A NULL ProjectID, from a package with no lines, converts to an empty string and
                // adds no project line.
                if (!string.IsNullOrEmpty(dataRow["ProjectID"].ToString()))
                {
                    var serviceProject = new ServiceProject();
                    serviceProject.ID = SafeConvert.SafeInt(dataRow["ProjectID"], 0);
                    serviceProject.Name = SafeConvert.SafeString(dataRow["ProjectName"], "");
                    serviceProject.Code = SafeConvert.SafeString(dataRow["ProjectCode"], "");
                    // UnitPrice takes the computed ProjectPrice, so it depends on whether a store
                    // ID was given.
                    serviceProject.UnitPrice = SafeConvert.SafeDecimal(dataRow["ProjectPrice"], null);
                    serviceProject.Quantity = SafeConvert.SafeInt(dataRow["ProjectQuantity"], null);
                    serviceProject.ServiceFee = SafeConvert.SafeDecimal(dataRow["ProjectServiceFee"], null);
                    serviceProject.ServicerPerfRate = SafeConvert.SafeDecimal(dataRow["ProjectServicerPerfRate"], null);
                    serviceProject.SalesmanPerfRate = SafeConvert.SafeDecimal(dataRow["ProjectSalesmanPerfRate"], null);
                    serviceProject.IsIntegral = dataRow["ProjectIsIntegral"].ToString().Trim().Equals("1");
                    // ValidPeriod is cut at the first '.' before conversion, so a stored 30.00
                    // becomes 30.
                    serviceProject.ValidPeriod = SafeConvert.SafeInt(dataRow["ProjectValidPeriod"].ToString().Split('.')[0], null);
                    // The package is looked up in the list rather than taken from projectPackage.
                    // On repeat rows the object built above was never added, and the line must go
                    // to the one that was.
                    projectPackageList.Find(t => t.ID == projectPackage.ID).ServiceProjectDetail.Add(serviceProject);
                }
            }
            return projectPackageList;
        }

        /// <summary>
        /// 获取服务项目
        /// </summary>
        public IList<ServiceProject> GetServiceProject(DataRangeEnum DataSource, string Condition = null, string IdStore = "")
        {
            List<ServiceProject> projectList = new List<ServiceProject>();
            DBSession session = DBSessionFactory.getDBSession();
            string whereCondition = " 1=1 ";

            // Same filter rule as for packages, applied to sp.Disabled.
            switch (DataSource)
            {
                case DataRangeEnum.可用:
                    whereCondition += " AND sp.Disabled =0";
                    break;
                case DataRangeEnum.不可用:
                    whereCondition += " AND sp.Disabled =1";
                    break;
                case DataRangeEnum.全部:
                    break;
            }
            if (string.IsNullOrEmpty(Condition) == false)
            {
                whereCondition += string.Format(" AND sp.Name like '%{0}%'", Condition.Trim().Replace("'", "''"));
            }

            // Same placeholders and price rule as the package query, but without the package
            // tables. Each row is therefore one service project, and no grouping is needed.
            string orderBy = @"SELECT  sp.ID AS ProjectID,sp.Name AS ProjectName,sp.Code AS ProjectCode,sp.ServiceFee AS ProjectServiceFee,sp.ServicerPerfRate AS ProjectServicerPerfRate,sp.SalesmanPerfRate AS ProjectSalesmanPerfRate,sp.IsIntegral AS ProjectIsIntegral,sp.ValidPeriod AS ProjectValidPeriod,sp.[Disabled] AS ProjectDisabled,(CASE WHEN ISNULL({2},'')!= '' THEN {2}  WHEN [ip].retailPriceNew IS NOT null THEN [ip].retailPriceNew ELSE NULL END) AS ProjectPrice
                FROM   AA_ServiceProject sp 
                LEFT JOIN dbo.AA_Inventory ai  ON ai.id = sp.idinventory 
                LEFT JOIN dbo.AA_InventoryPrice [ip] ON [ip].idinventory = sp.IdInventory AND ai.idUnitByRetail=[ip].idunit
                {1}
                WHERE  {0}";
                string strJoin = "";
                string projectUnit = "";
                int storeId;
                // Same store rule as the package method: only a numeric IdStore adds the store
                // price join.
                if (!string.IsNullOrEmpty(IdStore) && int.TryParse(IdStore.Trim(), out storeId))
                {
                    strJoin = string.Format("LEFT JOIN dbo.AA_StoreInventoryPrice sip ON sip.idinventory = sp.IdInventory AND sip.idstore={0} AND ai.idUnitByRetail=sip.idunit", storeId);
                    projectUnit = "sip.StoreRetailPrice";
                }

                var dataTable = session.findTable(string.Format(orderBy, whereCondition, strJoin, projectUnit)).DataTable;
            foreach (DataRow dataRow in dataTable.Rows)
            {
                // One ServiceProject per row, added in the order the query returns.
                var serviceProject = new ServiceProject();
                serviceProject.ID = SafeConvert.SafeInt(dataRow["ProjectID"], 0);
                serviceProject.Name = SafeConvert.SafeString(dataRow["ProjectName"], "");
                serviceProject.Code = SafeConvert.SafeString(dataRow["ProjectCode"], "");
                serviceProject.UnitPrice = SafeConvert.SafeDecimal(dataRow["ProjectPrice"], null);
                serviceProject.ServiceFee = SafeConvert.SafeDecimal(dataRow["ProjectServiceFee"], null);
                serviceProject.ServicerPerfRate = SafeConvert.SafeDecimal(dataRow["ProjectServicerPerfRate"], null);
                serviceProject.SalesmanPerfRate = SafeConvert.SafeDecimal(dataRow["ProjectSalesmanPerfRate"], null);
                // IsIntegral and Disabled go through SafeBool with false as the fallback, while
                // the package method compares the flag text to 1.
                serviceProject.IsIntegral = SafeConvert.SafeBool(dataRow["ProjectIsIntegral"].ToString(), false);
                serviceProject.ValidPeriod = SafeConvert.SafeInt(dataRow["ProjectValidPeriod"].ToString().Split('.')[0], null);
                serviceProject.Disabled = SafeConvert.SafeBool(dataRow["ProjectDisabled"], false);
                projectList.Add(serviceProject);
            }
            return projectList;
        }

    }
}
