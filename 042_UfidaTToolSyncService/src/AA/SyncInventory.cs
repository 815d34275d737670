/*
 * Copies inventory records from a downloaded source account set into the target account set,
 * creating only the codes the target does not already hold. The constructor that takes a
 * SyncManager counts the source rows, splits them into code-ordered pages of 500 and registers one
 * download task per page under the keys "Inventory1", "Inventory2" and so on. Sync() reads those
 * pages back through GetDownLoadData. For each record, SetDTO either returns the target's existing
 * record with that code or builds a New copy whose units, unit groups and class are resolved
 * through SyncUnit, SyncUnitGroup and SyncInventoryClass, and Sync(InventoryDTO) then creates it.
 * SyncReferDto resolves a single referenced inventory on demand, and invCache, errlist and the
 * success and failure counters are instance state shared by all these calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Server;
using Ufida.T.AA.Interface;
using Ufida.T.AA.DTO;
using Ufida.T.GL.Interface;
using Ufida.T.Tool.Sync.Interface;
using Ufida.T.EAP;
using Ufida.T.Tool.Sync.Common;
using Ufida.T.Tool.Sync.DTO;

namespace Ufida.T.Tool.Sync.Service.AA
{
    /// <summary>
    /// 存货同步
    /// </summary>
    public class SyncInventory : SyncBase
    {
        /// <summary>
        /// 获取服务
        /// </summary>
        IInventoryService service = ServiceFactory.getService<IInventoryService>();
        /// <summary>
        /// 原数据集
        /// </summary>
        System.Collections.IList sourcealllist = null;
        /// <summary>
        /// Holds source records whose SetDTO threw once. The override Sync() walks a copy of this
        /// list for a second attempt, and SetDTO checks membership in it to decide whether a
        /// failure is final.
        /// </summary>
        IList<InventoryDTO> errlist = new List<InventoryDTO>();
        /// <summary>
        /// Maps inventory code to a clone of a record that Sync(InventoryDTO) handled, so
        /// SyncReferDto can answer repeated references without rescanning every download page. It
        /// is cleared once it holds more than 200 entries, so a hit is never guaranteed.
        /// </summary>
        Dictionary<string, InventoryDTO> invCache = new Dictionary<string, InventoryDTO>();
        /// <summary>
        /// 初始化构造函数
        /// </summary>
        public SyncInventory()
        {
            // Unlike the SyncManager constructor, this one registers no download task parameters
            // and adds nothing to a manager.
            this.ModelName = "存货";
        }
        /// <summary>
        /// 查找引用表的数据
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public Dictionary<string, InventoryDTO> SyncReferDto(List<InventoryDTO> list)
        {
            // Keys are source IDs as strings, so a duplicate ID in the list makes Dictionary.Add
            // throw. A value is null when SyncReferDto could neither find nor create that code.
            Dictionary<string, InventoryDTO> dir = new Dictionary<string, InventoryDTO>();
            foreach (InventoryDTO dto in list)
            {
                dir.Add(dto.ID.ToString(), this.SyncReferDto(dto));
            }
            return dir;
        }
        /// <summary>
        /// 根据reference的dto查找引用表的数据，如果当前账套存在一样编码的就同步之
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public InventoryDTO SyncReferDto(InventoryDTO dto)
        {
            InventoryDTO newDto = new InventoryDTO();
            // The target is checked first: when it already holds this code, its record is returned
            // directly without touching the cache or the download pages.
            bool result = DBNewOperate.IsTableHasData("select * from AA_Inventory where code ='" + covertstr(dto.Code) + "'");
            System.Collections.IList list=null;
            if (result)
            {
                if (result)
                {
                    list = service.FindList("*", "Code ='" + covertstr(dto.Code) + "'");
                }
                // Each iteration overwrites newDto, so if FindList returns several rows the last
                // one is returned.
                foreach (InventoryDTO oitem in list)
                {
                    newDto = (InventoryDTO)oitem.Clone();
                }
                return newDto;
            }
            else
            {
                // A cached code skips the scan over all downloaded pages below.
                if (invCache.ContainsKey(dto.Code))
                {
                    return invCache[dto.Code];
                }
                bool isExist = false;
                // The pages are scanned in key order. The passed reference is replaced by a clone
                // of the full source record, so SetDTO works on every field of that record rather
                // than on the partial reference it was given.
                for (int i = 1; i <= this.GetInvPageCount(); i++)
                {
                    sourcealllist = GetDownLoadData("Inventory" + i.ToString()) as System.Collections.IList;
                    foreach (InventoryDTO invDto in sourcealllist)
                    {
                        if (dto.Code == invDto.Code)
                        {
                            dto = (InventoryDTO)invDto.Clone();
                            isExist = true;
                            break;
                        }
                    }    
                }
                // Null here means the code is in neither the target nor any downloaded source
                // page.
                if (!isExist)
                {
                    return null;
                }
                InventoryDTO targetDto = this.SetDTO(dto);
                if (targetDto != null)
                {
                    // Only a New DTO needs creating; when the target already has the code, SetDTO
                    // returns the target's own record.
                    if (targetDto.Status == DTOStatus.New)
                    {
                        // Sync returns null on failure, and the following null check passes that
                        // null on to the caller.
                        targetDto = this.Sync(targetDto);
                    }
                    if (targetDto != null)
                    {
                        // The returned reference is marked Unchanged, whether it was just created
                        // or loaded from the target, so it no longer carries the New status SetDTO
                        // gave it.
                        targetDto.Status = DTOStatus.Unchanged;
                    }
                }
                return targetDto;
            }
        }

        /// <summary>
        /// Number of inventory codes per download page; it is also the TOP size of the paging
        /// queries.
        /// </summary>
        int pageSize = 500;
        int pageCount = 0;
        /// <summary>
        /// 初始化构造函数
        /// </summary>
        public SyncInventory(SyncManager manager)
        {
            //计算源账目账套的存货数量，算出页数
            int invCount = int.Parse(DBNewOperate.FindNewValue("select count(*) from aa_inventory where idMarketingOrgan='1' or idMarketingOrgan is null").ToString());
            // Integer division plus one. For example, 1,200 rows give 1200/500+1 = 3 pages.
            // Exactly 1,000 rows also give 3: the third query returns no rows, endCode keeps its
            // previous value, and that page's range (endCode, endCode] is empty.
            pageCount = invCount / pageSize + 1;
            Logs.invPageCount = pageCount;
            string startCode = string.Empty;
            string endCode = string.Empty;
            //分多次分批次同步存货，只同步现用组织的
            for (int i = 0; i < pageCount; i++)
            {
                // Keyset paging: each page starts after the last code of the previous page
                // (startCode) rather than at a row offset, so the pages follow code order and do
                // not overlap.
                string filter = "1=1 ";
                if (startCode != string.Empty)
                {
                    filter = filter + " and code > '" + covertstr(startCode) + "'";
                }
                filter += " and (idMarketingOrgan='1' or idMarketingOrgan is null) ";
                DataTable dt;
                if (i == 0)
                {
                    // The first page has no lower bound, so it uses the organisation condition
                    // alone.
                    dt = DBNewOperate.FindNewTable("select top " + pageSize + " code from aa_inventory where idMarketingOrgan='1' or idMarketingOrgan is null order by code ");
                }
                else
                {
                    dt = DBNewOperate.FindNewTable("select top " + pageSize + " code from aa_inventory where " + filter + " order by code ");
                }
                if (dt != null && dt.Rows.Count > 0)
                {
                    // endCode becomes the highest code on this page. If the query returns no rows,
                    // it keeps the previous page's value.
                    endCode = dt.Rows[dt.Rows.Count - 1]["Code"].ToString();
                }

                // The filter is rebuilt as the closed range (startCode, endCode], so the download
                // task for this page fetches exactly the codes just counted. Example: if page 1
                // ends at "A500", its filter has code <= 'A500', and page 2 has code > 'A500'.
                filter = "1=1 ";
                if (startCode != string.Empty)
                {
                    filter = filter + " and code > '" + covertstr(startCode) + "'";
                }
                if (endCode != string.Empty)
                {
                    filter = filter + " and code <= '" + covertstr(endCode) + "'";
                }
                filter += " and (idMarketingOrgan='1' or idMarketingOrgan is null) ";
                // The same instance is added to manager.syncList on every iteration, so with three
                // pages the list holds it three times.
                manager.syncList.Add(this);
                this.ModelName = "存货";
                StructRemoteServicePara para = new StructRemoteServicePara();
                // Keys are 1-based ("Inventory1", "Inventory2", ...) to match the loops from 1 to
                // GetInvPageCount() in Sync() and SyncReferDto.
                para.Key = "Inventory" + (i + 1).ToString();
                para.divRangeLenth = 500;
                para.Caption = "存货";
                para.typeOfInterface = typeof(IInventoryService);
                para.methodName = "FindList";
                // The two arguments follow the FindList(columns, filter) shape that
                // service.FindList uses elsewhere in this class. Here the column argument is an
                // empty string and the filter is this page's range.
                para.methodArgs = new object[2];
                para.methodArgs[0] = string.Empty;
                para.methodArgs[1] = filter;
                this.AddTasksPara(para);

                // This page's upper bound becomes the next page's exclusive lower bound.
                startCode = endCode;
            }
        }
        /// <summary>
        /// 同步存货,批同步
        /// </summary>
        /// <param name="list">需要批量同步的列表</param>
        public void Sync(System.Collections.Generic.IList<InventoryDTO> list)
        {
            // Per-item results are discarded; Sync(InventoryDTO) counts and logs each failure
            // itself.
            foreach (Ufida.T.AA.DTO.InventoryDTO dto in list)
            {
                this.Sync(dto);
            }
        }
        
        /// <summary>
        /// 新增单个存货
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public InventoryDTO Sync(InventoryDTO dto)
        {
            try
            {
                this.CheckAndLogin();
                
                IInventoryService inventoryService = ServiceFactory.getService<IInventoryService>();
                // Existence is checked again right before Create, so a code that appeared after
                // SetDTO ran is not inserted twice. An existing code still counts as a success and
                // is cached.
                bool Exist = DBNewOperate.IsTableHasData("select * from AA_Inventory where code ='" + covertstr(dto.Code) + "'");
                if (!Exist)
                {
                    inventoryService.Create(dto);
                }
                // Clearing keeps the cache at no more than about 200 entries.
                if (invCache.Count > 200)
                {
                    invCache.Clear();
                }
                // If the code is already in the cache, Add throws inside the try, and the item
                // goes down the failure path.
                invCache.Add(dto.Code, dto.Clone() as InventoryDTO);
                this.syncSucessCount++;
                Logs.InvSucCount++;
            }
            catch (Exception ex)
            {
                // After any failure, the target login is checked and restored before the item is
                // counted, logged and returned as null.
                if (!LocalPubFun.LocalCheckLogined(syncConfigInfo.AimAcc))
                {
                    LocalPubFun.SimulationLogin(syncConfigInfo.AimAcc);
                }
                this.syncFailCount++;
                Logs.InvFailCount++;
                this.WriteErrLog(dto, Logs.HandleException(ex));
                // The null return tells SyncReferDto that creation failed.
                dto = null;
            }
            return dto;
        }
        /// <summary>
        /// 输出错误日志
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="errmsg"></param>
        private void WriteErrLog(Ufida.T.AA.DTO.InventoryDTO dto, string errmsg)
        {
            System.Text.StringBuilder str = new System.Text.StringBuilder();
            string sign = System.Environment.NewLine;
            str.Append("存货");
            str.Append("；编号：").Append(dto.Code);
            str.Append("；名称：").Append(dto.Name);
            str.AppendLine(sign + "错误原因：" + errmsg);
            // Builds a comma-separated list of failed codes with no leading comma, e.g. "A1" then
            // "A1,B2". Synced and GetLogString read this list.
            if (string.IsNullOrEmpty(syncNoSucess_Codes.ToString()))
            {
                syncNoSucess_Codes.Append(dto.Code);
            }
            else
            {
                syncNoSucess_Codes.Append("," + dto.Code);
            }
            Logs.WriteLog(str.ToString());
        }

        /// <summary>
        /// 查找引用表的数据
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public Dictionary<string, Ufida.T.AA.DTO.InventoryDTO> SyncReferDtoList(List<Ufida.T.AA.DTO.InventoryDTO> list)
        {
            Dictionary<string, Ufida.T.AA.DTO.InventoryDTO> dir = new Dictionary<string, Ufida.T.AA.DTO.InventoryDTO>();
            foreach (Ufida.T.AA.DTO.InventoryDTO dto in list)
            {
                dir.Add(dto.ID.ToString(), this.SyncReferDto(dto));
            }
            return dir;
        }

        #region  获取分页数
        /// <summary>
        /// Counts the registered download tasks whose key starts with "Inventory" and is longer
        /// than that word, i.e. the page keys "Inventory1" to "InventoryN". The local pageCount
        /// shadows the field of the same name.
        /// </summary>
        public int GetInvPageCount()
        {
            int pageCount = 0;
            for (int i = 0; i < downLoadTasksPara.Count; i++)
            {
                if (downLoadTasksPara[i].Key.Length > 9 && downLoadTasksPara[i].Key.Substring(0, 9) == "Inventory")
                {
                    pageCount++;
                }
            }
           return pageCount;
        }
        #endregion

        #region 覆盖的同步操作
        /// <summary>
        /// 同步操作
        /// </summary>
        public override void Sync()
        {
            ServerConstants.sessionTime = 18000000;
            // The NoSync range stops the run before any page is read. A null syncConfigInfo lets
            // it proceed.
            if (syncConfigInfo != null && syncConfigInfo.AA.AASyncRange == DTO.AARange.NoSync) return;
            int itemcount = 0;
            for (int i = 1; i <= this.GetInvPageCount(); i++)
            {
                sourcealllist = GetDownLoadData("Inventory" + i.ToString()) as System.Collections.IList;
                if (sourcealllist != null && sourcealllist.Count > 0)
                {
                    foreach (Ufida.T.AA.DTO.InventoryDTO dto in sourcealllist)
                    {
                        itemcount++;
                        // SetDTO returns null for a record it skips: another organisation under
                        // multi-organisation mode, a missing class, or a first exception that
                        // queued the record in errlist. A non-New result means the target already
                        // has the code.
                        InventoryDTO targetDto = this.SetDTO(dto);
                        if (targetDto != null)
                        {
                            if (targetDto.Status == DTOStatus.New)
                            {
                                this.Sync(targetDto);
                            }
                        }
                    }
                }
            }
            // Items whose preparation threw are retried once here; a second failure is logged
            // and counted by SetDTO.
            foreach (Ufida.T.AA.DTO.InventoryDTO dto in new List<InventoryDTO>(errlist))
            {
                itemcount++;
                InventoryDTO targetDto = this.SetDTO(dto);
                if (targetDto != null)
                {
                    if (targetDto.Status == DTOStatus.New)
                    {
                        this.Sync(targetDto);
                    }
                }
            }
        }

        /// <summary>
        /// 输出同步日志
        /// </summary>
        public override void Synced()
        {
            // The summary is written only for the AgainSync range and uses this instance's own
            // counters.
            if (syncConfigInfo != null
                && syncConfigInfo.AA.AASyncRange == DTO.AARange.AgainSync)
            {
                StringBuilder str = new StringBuilder();
                str.Append(" 同步存货成功，总共" + (this.syncSucessCount + this.syncFailCount).ToString() + "条存货");
                str.Append("， 同步成功" + this.syncSucessCount.ToString() + "条存货");
                if (syncNoSucess_Codes.Length > 0)
                {
                    str.Append("，没有成功的存货编号分别为： " + syncNoSucess_Codes.ToString());
                }
                Logs.WriteLog(str.ToString(), LogLevel.Debug);
            }
        }

        /// <summary>
        /// 输出日志
        /// </summary>
        public string GetLogString()
        {
            // Unlike Synced, this reads the static Logs counters, which accumulate across every
            // SyncInventory run that updates them.
            StringBuilder str = new StringBuilder();
            str.Append(" 同步存货成功，总共" + (Logs.InvSucCount + Logs.InvFailCount).ToString() + "条存货");
            str.Append("， 同步成功" + Logs.InvSucCount.ToString() + "条存货");
            if (syncNoSucess_Codes.Length > 0)
            {
                str.Append("，没有成功的存货编号分别为： " + syncNoSucess_Codes.ToString());
            }
            return str.ToString();
        }
        #endregion


        /// <summary>
        /// 为了防止连接云端服务器过多而连接超时，将实始化Dto的过程定义为附属于service,在每次调用设置dto时自动调用此方法
        /// </summary>
        /// <param name="invDto"></param>
        public Ufida.T.AA.DTO.InventoryDTO SetDTO(Ufida.T.AA.DTO.InventoryDTO invDto)
        {
            try
            {

                // SetDTO works on a clone, so the source record stays untouched and can be retried
                // from errlist.
                Ufida.T.AA.DTO.InventoryDTO dto = (Ufida.T.AA.DTO.InventoryDTO)invDto.Clone();
                this.CheckAndLogin();
                bool Exist;
                Exist = DBNewOperate.IsTableHasData("select * from AA_Inventory where code ='" + covertstr(invDto.Code) + "'");

                bool isSynced=true;
                string _code = dto.Code;
                string _name = dto.Name;

                #region 判断是否启用多组织
                bool ismutilMarketing = false;

                Ufida.T.SM.AccountOption.Interface.IAccountOptionService accountOptionService = ServiceFactory.getService<Ufida.T.SM.AccountOption.Interface.IAccountOptionService>();
                // An IsMultiMarketing option of "1" turns on multi-organisation mode. In that
                // mode, a source record whose organisation is set to anything other than "1" is
                // skipped with a null return and no log entry.
                if (accountOptionService.GetAccountInfo("APP", "IsMultiMarketing").Value == "1")
                {
                    ismutilMarketing = true;
                }
                else
                    ismutilMarketing = false;
                #endregion
                //如果目标账套启用多组织，但是现在存货的组织的不是默认的就不创建存货了
                if (ismutilMarketing && dto.IdMarketingOrgan != null && dto.IdMarketingOrgan.ToString() != "1") return null;

                // When the code already exists, the else branch loads the target's record instead
                // of building a new one.
                if (Exist)
                {
                    isSynced = false;
                }
                // A New copy keeps the source code and name, while the partner, tax rate, barcode,
                // warehouse, location and cost references are cleared rather than mapped. The
                // created record therefore carries none of them.
                if (isSynced)
                {
                    dto.Code = _code;
                    dto.Name = _name;
                    dto.ProductInfo = null;
                    dto.Status = DTOStatus.New;
                    dto.Idpartner = null;
                    dto.Partner = null;
                    dto.TaxRate = null;
                    dto.IdBarCodeSolution = null;
                    dto.BarCodeSolution = null;
                    dto.Idwarehouse = null;
                    dto.Warehouse = null;
                    dto.IdinvLocation = null;
                    dto.InvLocation = null;
                    dto.AvagCost = null;
                    dto.LatestCost = null;

                    //存货分类在启用的情况下是可以用的
                    #region 判断是否启用存货分类

                    bool isnotUsedInventoryClass = false;

                    // An IsInventoryClass option of "1" sets isnotUsedInventoryClass to true,
                    // which here means classes are enabled in the target.
                    if (accountOptionService.GetAccountInfo("AA", "IsInventoryClass").Value == "1")
                    {
                        isnotUsedInventoryClass = true;
                    }
                    else
                        isnotUsedInventoryClass = false;
                    #endregion

                    SyncInventoryClass inveClassService = new SyncInventoryClass();
                    inveClassService.syncConfigInfo = this.syncConfigInfo;
                    if(invDto.InventoryClass==null)
                    {
                        if(isnotUsedInventoryClass)
                        {
                            // With classes enabled and no class on the source, the record is
                            // logged and skipped. WriteErrLog does not change syncFailCount.
                            WriteErrLog(invDto, "在转换存货分类时：目标账套启用存货分类，但是来源的存货没有分类");
                            return null;
                        }
                    }
                    if (invDto.InventoryClass != null)
                    {
                        if (isnotUsedInventoryClass)
                        {
                           
                               // SyncInventoryClass.SyncReferDto finds or creates the matching
                               // class. It returns null when creation fails or the leaf status
                               // differs between source and target, and the inventory is then left
                               // without a class.
                               dto.InventoryClass = inveClassService.SyncReferDto(invDto.InventoryClass);

                               if (dto.InventoryClass != null)
                               {
                                   dto.IdinventoryClass = dto.InventoryClass.ID;
                               }
                               else
                                   dto.IdinventoryClass = null;
                            
                        }
                    }
                    // When classes are disabled in the target, any source class is dropped.
                    if (invDto.InventoryClass != null && !isnotUsedInventoryClass)
                    {
                        dto.InventoryClass = null;
                        dto.IdinventoryClass = null;
                    }
                    //存货使用的默认组织在不使用多组织时为空，使用多组织时为1
                    if (!ismutilMarketing)
                    {
                        // Without multi-organisation mode the organisation is cleared; with it,
                        // every created record is assigned organisation "1".
                        dto.IdMarketingOrgan = null;
                        dto.MarketingOrgan = null;
                    }
                    else
                        dto.IdMarketingOrgan = "1";
                    dto.Disabled = false;
                    //同步计量组
                    SyncUnitGroup unitGroupService = new SyncUnitGroup();
                    unitGroupService.syncConfigInfo = this.syncConfigInfo;
                    // Each unit reference is resolved from the source record's reference, and its
                    // ID is copied into the matching Id field. The purchase, sale, stock and
                    // manufacture units below follow the same pattern through one SyncUnit
                    // instance.
                    if (dto.UnitGroup != null)
                    {
                        dto.UnitGroup = unitGroupService.SyncReferDto(invDto.UnitGroup);
                        dto.IdunitGroup = dto.UnitGroup.ID;

                    }
                    SyncUnit unitService = new SyncUnit();
                    unitService.syncConfigInfo = this.syncConfigInfo;
                    if (dto.Unit != null)
                    {
                        dto.Unit = unitService.SyncReferDto(invDto.Unit);
                        dto.Idunit = dto.Unit.ID;

                    }

                    if (dto.UnitByPurchase != null)
                    {
                        dto.UnitByPurchase = unitService.SyncReferDto(invDto.UnitByPurchase);
                        dto.IdUnitByPurchase = dto.UnitByPurchase.ID;

                    }

                    if (dto.UnitBySale != null)
                    {
                        dto.UnitBySale = unitService.SyncReferDto(invDto.UnitBySale);
                        dto.IdUnitBySale = dto.UnitBySale.ID;

                    }
                    if (dto.UnitByStock != null)
                    {
                        dto.UnitByStock = unitService.SyncReferDto(invDto.UnitByStock);
                        dto.IdUnitByStock = dto.UnitByStock.ID;

                    }
                    if (dto.UnitByManufacture != null)
                    {
                        dto.UnitByManufacture = unitService.SyncReferDto(invDto.UnitByManufacture);
                        dto.IdUnitByManufacture = dto.UnitByManufacture.ID;

                    }
                    // Each unit-price row has its unit group and unit resolved the same way and is
                    // marked New along with the inventory.
                    if (dto.InvUnitPriceDTOs.Count > 0)
                    {
                        foreach (Ufida.T.AA.DTO.InvUnitPriceDTO invUinitPrice in dto.InvUnitPriceDTOs)
                        {
                            if (invUinitPrice.UnitGroup != null)
                            {
                                invUinitPrice.UnitGroup = unitGroupService.SyncReferDto(invUinitPrice.UnitGroup);
                                if (invUinitPrice.UnitGroup != null)
                                {

                                    invUinitPrice.IdunitGroup = invUinitPrice.UnitGroup.ID;
                                }
                            }
                            if (invUinitPrice.Unit != null)
                            {
                                invUinitPrice.Unit = unitService.SyncReferDto(invUinitPrice.Unit);
                                if (invUinitPrice.Unit != null)
                                {
                                    invUinitPrice.Idunit = invUinitPrice.Unit.ID;
                                }
                            }
                            invUinitPrice.Status = DTOStatus.New;
                        }
                    }
                }
                else
                {
                    // In the existing-code branch, the target's record is returned; if several
                    // rows match, the last one is used. Its non-New status tells callers not to
                    // create it.
                    CheckAndLogin();
                    System.Collections.IList list = null;
                    if (Exist)
                    {
                        list = service.FindList("*", "Code ='" + covertstr(invDto.Code) + "'");
                    }
                    CheckAndLogin();
                    foreach (Ufida.T.AA.DTO.InventoryDTO item45 in list)
                    {
                        dto = (InventoryDTO)item45.Clone();
                    }
                }
                return dto;
            }
            catch (Exception ex)
            {
                // On the first exception, the source record is queued in errlist and null is
                // returned without counting it. If the same record throws again during the retry
                // pass, it is counted as a failure and logged.
                CheckAndLogin();
                if (errlist.Contains(invDto))
                {
                    this.syncFailCount++;
                    Logs.InvFailCount++;
                    this.WriteErrLog(invDto, Logs.HandleException(ex));
                    return null;
                }
                errlist.Add(invDto);
                return null;
            }
        }
    }
}
