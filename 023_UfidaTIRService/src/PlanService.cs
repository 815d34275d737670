/*
 * Serves a tree-and-card editor for reconciliation schemes stored in IR_Reconciliation_Scheme.
 * GetTree lists every scheme under two synthetic group nodes, split by the isStop flag. The card
 * side saves, reviews, unreviews, deletes, starts and stops schemes through
 * IIRReconciliationSchemeService, and each write copies the client's ts onto the DTO before
 * Update. SaveTable turns the posted header row and the FromVoucherDetails and ToVoucherDetails
 * grids into one scheme DTO whose old detail lines are marked Deleted and replaced by New ones,
 * then re-reads the stored ts for the client. PlanVoHandler works the other way, turning DTO
 * properties into the values the card fields show, including names for the default values
 * SaveTable writes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Ufida.T.IR.DTO;
using System.Data;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Aop.Util;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Interface;
using Ufida.T.IR.Interface;
using Ufida.T.IR.BP;
using Ufida.T.EAP.Aop;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.AA.FI.DTO;
using Ufida.T.AA.FI.Interface;
using Ufida.T.AA.Interface;
using Ufida.T.EAP.Domains.General;
using Ufida.T.EAP.Domains.Interface;

namespace Ufida.T.IR.Service
{
    /// <summary>
    /// TreeCardServiceBase calls the overrides with a TreeCardRequestContext. The public methods
    /// Stop, Start and ManualExec act on the models listed in ctx.oprateModels.
    /// </summary>
    public class PlanService : TreeCardServiceBase, IPlanService, ITreeCard
    {
        /// <summary>
        /// Session created with the service and used by GetTree and modelDelete for raw SQL reads;
        /// SaveTable opens its own local session instead.
        /// </summary>
        private EAP.Dal.DBSession dbSession = EAP.Dal.DBSessionFactory.getDBSession();

         /// <summary>
         /// Registers the single card model under the key card1.
         /// </summary>
         protected override void addCardModels()
        {
            addCard("card1", new CardModel1());
        }

         /// <summary>
         /// Returns null, so no panel tables are supplied for any barcode.
         /// </summary>
         protected override IList<CpmRefTable> getPanel(string barcode, TreeCardRequestContext ctx)
         {
             return null;
         }

         protected override treeTable GetTree(string barCode, TreeCardRequestContext ctx)
         {
             StringBuilder sb = new StringBuilder();
             // Each scheme row gets dataType 2 and parentType 1. Its parent is 999999 when isStop
             // is '0' and 888888 for any other value, NULL included, because the CASE has only one
             // WHEN. showindex numbers the schemes 1, 2, 3 and so on in code order.
             sb.AppendLine(" SELECT ID,Name,Code,ROW_NUMBER() over(order by code) as showindex,(case isStop when '0' then 999999 else 888888 end) as parent,2 as dataType,1 as parentType FROM IR_Reconciliation_Scheme ORDER BY code");
             DataTable dt = dbSession.findDataTable(sb.ToString());

             // Clone copies only the columns, so the two group rows can be placed ahead of the
             // scheme rows in the new table.
             DataTable newDt = dt.Clone();
             //增加已启用方案父节点
             DataRow enabledGroupRow = newDt.NewRow();
             // This ID equals the parent value the query gives schemes with isStop '0'. Parent 0
             // with parentType 0 hangs the group directly under the root.
             enabledGroupRow["ID"] = 999999;
             enabledGroupRow["Name"] = "已启用方案";
             enabledGroupRow["Code"] = null;
             enabledGroupRow["showindex"] = 0;
             enabledGroupRow["parent"] = 0;
             enabledGroupRow["dataType"] = 1;
             enabledGroupRow["parentType"] = 0;
             newDt.Rows.Add(enabledGroupRow);
             //增加已停用方案父节点
             DataRow stoppedGroupRow = newDt.NewRow();
             stoppedGroupRow["ID"] = 888888;
             stoppedGroupRow["Name"] = "已停用方案";
             stoppedGroupRow["Code"] = null;
             // showindex 0 and 1 keep the enabled group above this one, while the schemes start at
             // 1 within their own group.
             stoppedGroupRow["showindex"] = 1;
             stoppedGroupRow["parent"] = 0;
             stoppedGroupRow["dataType"] = 1;
             stoppedGroupRow["parentType"] = 0;
             newDt.Rows.Add(stoppedGroupRow);
             foreach (DataRow row1 in dt.Rows)
             {
                 // ItemArray copies the values because a row that belongs to dt cannot be added to
                 // another table. The column order matches because newDt is a clone of dt.
                 newDt.Rows.Add(row1.ItemArray);
             }

             treeTable tree = new treeTable();
             tree.code = "tree1";
             tree.keyColumn = "ID";
             tree.nameColumn = "Name";
             // Keys and parents are pairs. A scheme with isStop '0' and ID 5 has key (2, 5) and
             // parent (1, 999999), which matches the enabled group's key (1, 999999). The dataType
             // part keeps a group ID from clashing with a scheme that has the same ID.
             tree.keyColumns = new string[] { "dataType", "ID" };
             tree.parentColumns = new string[] { "parentType", "parent" };
             tree.showIndexColumn = "showIndex";
             tree.titleColumns = new string[] { "Code", "Name" };
             tree.rootTitle = "对账与生单方案";
             bindDataTable(tree, newDt);
             return tree;
         }
         /// <summary>
         /// 保存
         /// </summary>
         /// <param name="mdlCode"></param>
         /// <param name="context"></param>
         protected override void SaveTable(string mdlCode, TreeCardRequestContext context, DataTable dt)
         {
             // Only row 0 of dt is read. An id of "0" is treated like an empty id, so both mean a
             // new scheme and take the Create path below.
             string id = dt.Rows[0]["id"] != null ? dt.Rows[0]["id"].ToString() : string.Empty;
             string ts = dt.Rows[0]["ts"] != null ? dt.Rows[0]["ts"].ToString() : string.Empty;
             if (id == "0")
             {
                 id = string.Empty;
             }
             IEnumService enumService = ServiceFactory.getService<IEnumService>();
             IIRReconciliationSchemeService iSchemeService = ServiceFactory.getService<IIRReconciliationSchemeService>();
             IRReconciliationSchemeDTO iRReconciliationSchemeDTO = new IRReconciliationSchemeDTO();
             // For an existing scheme, every stored default value, reconciliation rule and
             // create-voucher rule is flagged Deleted. The lines built below from the posted data
             // are added as New, so a save replaces all detail lines rather than merging them.
             if (!string.IsNullOrEmpty(id))
             {
                 iRReconciliationSchemeDTO = iSchemeService.FindById(id);
                 foreach (IRDefaultValueDTO defaultValueDTO in iRReconciliationSchemeDTO.DefaultValueDetails)
                 {
                     defaultValueDTO.Status = DTOStatus.Deleted;
                 }
                 foreach (IRReconciliationRuleDTO reconciliationRule in iRReconciliationSchemeDTO.ReconciliationRuleDetails)
                 {
                     reconciliationRule.Status = DTOStatus.Deleted;
                 }
                 foreach (IRCreateVoucherRuleDTO createVoucherRule in iRReconciliationSchemeDTO.CreateVoucherRuleDetails)
                 {
                     createVoucherRule.Status = DTOStatus.Deleted;
                 }
             }
             else
             {
                 // A new scheme starts with IsStop "0", which GetTree places under the enabled
                 // group.
                 iRReconciliationSchemeDTO.IsStop = "0";
             }
             iRReconciliationSchemeDTO.Code = dt.Rows[0]["Code"].ToString();
             iRReconciliationSchemeDTO.Name = dt.Rows[0]["Name"].ToString();
             iRReconciliationSchemeDTO.Memo = dt.Rows[0]["Memo"].ToString();
             // IsDefault is set to 0 on every save. Maker, MakerId and CreatedTime are likewise
             // set to the current user and time, even when an existing scheme is updated.
             iRReconciliationSchemeDTO.IsDefault = 0;
             UserInfo currentUser = EAP.DataStruct.Context.TPContext.Current.User as UserInfo;
             iRReconciliationSchemeDTO.Maker = currentUser.PersonName;
             iRReconciliationSchemeDTO.MakerId = currentUser.PersonId;
             iRReconciliationSchemeDTO.CreatedTime = DateTime.Now;
             // The posted value is an enum item id, the same Id that
             // PlanVoHandler.getSuccessCreateFlag returns for display, so the field round-trips
             // through the card.
             iRReconciliationSchemeDTO.SuccessCreateFlag = (EnumItem)enumService.getEnumItem(dt.Rows[0]["SuccessCreateFlag"].ToString());
             iRReconciliationSchemeDTO.FromVoucher = dt.Rows[0]["FromVoucher"].ToString();
             iRReconciliationSchemeDTO.TCVoucher = dt.Rows[0]["TCVoucher"].ToString();
             iRReconciliationSchemeDTO.ToVoucher = dt.Rows[0]["ToVoucher"].ToString();
             iRReconciliationSchemeDTO.ReconciliationDimension = (EnumItem)enumService.getEnumItem(dt.Rows[0]["ReconciliationDimension"].ToString());
             // The FromVoucherDetails grid is required. Without it the save throws before anything
             // is written.
             if (context.ListTableDic.ContainsKey("FromVoucherDetails"))
             {
                 IList<Column> columnList = new List<Column>();
                 columnList = context.ListTableDic["FromVoucherDetails"].columns;
                 IList<Dictionary<string, string>> ruleRows = new List<Dictionary<string, string>>();
                 foreach (string[] cells in context.ListTableDic["FromVoucherDetails"].dataArry)
                 {
                     Dictionary<string, string> cellsByField = new Dictionary<string, string>();
                     for (int i = 0; i < columnList.Count; i++)
                     {
                         // This pairs the grid's columns with cell values by position, so each
                         // cells array must have at least columnList.Count entries. A duplicate
                         // fieldName throws inside Dictionary.Add.
                         cellsByField.Add(columnList[i].fieldName, cells[i]);
                     }
                     IRReconciliationRuleDTO reconciliationRuleDTO = new IRReconciliationRuleDTO();
                     // SchemeID is copied from the DTO as it stands at this point, before Create
                     // or Update runs.
                     reconciliationRuleDTO.SchemeID = iRReconciliationSchemeDTO.ID;
                     reconciliationRuleDTO.FromField = cellsByField["FromField"];
                     reconciliationRuleDTO.FromName = cellsByField["FromName"];
                     reconciliationRuleDTO.FromNewName = cellsByField["FromNewName"];
                     // Only the exact text False gives false. True, an empty cell or any other
                     // text gives true, and every flag below is parsed by the same rule.
                     reconciliationRuleDTO.IsFormula = cellsByField["IsFormula"] == "False" ? false : true;
                     reconciliationRuleDTO.Formula = cellsByField["Formula"];
                     reconciliationRuleDTO.FormulaEditing = cellsByField["FormulaEditing"];
                     reconciliationRuleDTO.TCField = cellsByField["TCField"];
                     reconciliationRuleDTO.TCName = cellsByField["TCName"];
                     reconciliationRuleDTO.TCNewName = cellsByField["TCNewName"];
                     reconciliationRuleDTO.TCIsFormula = cellsByField["TCIsFormula"] == "False" ? false : true;
                     reconciliationRuleDTO.TCFormula = cellsByField["TCFormula"];
                     reconciliationRuleDTO.TCFormulaEditing = cellsByField["TCFormulaEditing"];
                     reconciliationRuleDTO.IsAmount = cellsByField["IsAmount"] == "False" ? false : true;
                     reconciliationRuleDTO.IsChecked = cellsByField["IsChecked"] == "False" ? false : true;
                     reconciliationRuleDTO.Direction = cellsByField["Direction"] == "False" ? false : true;//true 同向 false 反向
                     reconciliationRuleDTO.Status = DTOStatus.New;
                     iRReconciliationSchemeDTO.ReconciliationRuleDetails.Add(reconciliationRuleDTO);
                     ruleRows.Add(cellsByField);
                 }
             }
             else
             {
                 throw new Exception("对账规则单据字段不能为空！");
             }
             // The ToVoucherDetails grid is required in the same way and fills
             // CreateVoucherRuleDetails. These lines carry no Direction and no TC formula fields.
             if (context.ListTableDic.ContainsKey("ToVoucherDetails"))
             {
                 IList<Column> columnList = new List<Column>();
                 columnList = context.ListTableDic["ToVoucherDetails"].columns;
                 IList<Dictionary<string, string>> ruleRows = new List<Dictionary<string, string>>();
                 foreach (string[] cells in context.ListTableDic["ToVoucherDetails"].dataArry)
                 {
                     Dictionary<string, string> cellsByField = new Dictionary<string, string>();
                     for (int i = 0; i < columnList.Count; i++)
                     {
                         // Pairs columns and cells by position, exactly as the FromVoucherDetails
                         // loop does.
                         cellsByField.Add(columnList[i].fieldName, cells[i]);
                     }
                     IRCreateVoucherRuleDTO createVoucherRuleDTO = new IRCreateVoucherRuleDTO();
                     createVoucherRuleDTO.SchemeID = iRReconciliationSchemeDTO.ID;
                     createVoucherRuleDTO.FromField = cellsByField["FromField"];
                     createVoucherRuleDTO.FromName = cellsByField["FromName"];
                     createVoucherRuleDTO.FromNewName = cellsByField["FromNewName"];
                     createVoucherRuleDTO.IsFormula = cellsByField["IsFormula"] == "False" ? false : true;
                     createVoucherRuleDTO.Formula = cellsByField["Formula"];
                     createVoucherRuleDTO.FormulaEditing = cellsByField["FormulaEditing"];
                     createVoucherRuleDTO.TCField = cellsByField["TCField"];
                     createVoucherRuleDTO.TCName = cellsByField["TCName"];
                     createVoucherRuleDTO.TCNewName = cellsByField["TCNewName"];
                     createVoucherRuleDTO.IsAmount = cellsByField["IsAmount"] == "False" ? false : true;
                     createVoucherRuleDTO.IsChecked = cellsByField["IsChecked"] == "False" ? false : true;
                     createVoucherRuleDTO.Status = DTOStatus.New;
                     iRReconciliationSchemeDTO.CreateVoucherRuleDetails.Add(createVoucherRuleDTO);
                     ruleRows.Add(cellsByField);
                 }
             }
             else
             {
                 throw new Exception("生单规则单据字段不能为空！");
             }

             //保存默认值
             string[] strTCFields = new string[] { "ExpenseItem", "BillType", "TaxRate", "SettleStyle", "BankAccount", "BusiType" };
             if (dt.Rows != null)
             {
                 if (dt.Rows.Count > 0)
                 {
                     // Adds one default-value line for each of the six listed fields, taking its
                     // text from the column of the same name in row 0; a missing column makes the
                     // indexer throw. PlanVoHandler.getSdgz reads these field names back.
                     foreach (string fieldName in strTCFields)
                     {
                         IRDefaultValueDTO defaultValueDTO = new IRDefaultValueDTO();
                         defaultValueDTO.SchemeID = iRReconciliationSchemeDTO.ID;
                         defaultValueDTO.TCField = fieldName;
                         defaultValueDTO.TCValue = dt.Rows[0][fieldName].ToString();
                         defaultValueDTO.IsAmount = false;
                         defaultValueDTO.Status = DTOStatus.New;
                         iRReconciliationSchemeDTO.DefaultValueDetails.Add(defaultValueDTO);
                     }
                 }
             }

             // A non-empty id sends the DTO through Update; otherwise it goes through Create.
             if (!string.IsNullOrEmpty(id))
             {
                 // The Ts sent by the client is carried into Update, which lets the platform's
                 // persister refuse a concurrent edit (IntercurrentException).
                 iRReconciliationSchemeDTO.Ts = ts;
                 iRReconciliationSchemeDTO.Status = DTOStatus.Updated;
                 iSchemeService.Update(iRReconciliationSchemeDTO);
             }
             else
             {
                 iRReconciliationSchemeDTO.Status = DTOStatus.New;
                 iSchemeService.Create(iRReconciliationSchemeDTO);
             }
             // Runs after Create or Update, with the same DTO and its rebuilt detail lines.
             new IRReconciliationSchemeBP().saveTopTranslateRule(iRReconciliationSchemeDTO);
             //处理ts
             EAP.Dal.DBSession dbSession = EAP.Dal.DBSessionFactory.getDBSession();
             // The ts is read back after the write and placed on the DTO, so the next save from
             // the client carries the stored stamp. Single quotes in the id are doubled inside the
             // literal.
             string strSQL = @"SELECT ts
                                  FROM IR_Reconciliation_Scheme where id='" + iRReconciliationSchemeDTO.ID.ToString().Replace("'", "''") + "'";
             EAP.Data.UFTable table = dbSession.findTable(strSQL);
             // When no row is found, the DTO keeps the ts it already had.
             if (table.Count > 0)
             {
                 iRReconciliationSchemeDTO.Ts = table.DataTable.Rows[0][0].ToString();
             }
             // Both base-class calls receive the DTO with the refreshed ts.
             updateOprateModels(mdlCode, context, iRReconciliationSchemeDTO);
             updateRequestValue(mdlCode, context, iRReconciliationSchemeDTO);
         }

         /// <summary>
         /// Loads the scheme and applies the client's ts. It then clears auditor, auditor id and
         /// audit date and sets VoucherState to item code 00. This reverses modelReview, which sets
         /// code 01 along with the current user.
         /// </summary>
         protected override void modelUnReview(DataModel dm, TreeCardRequestContext ctx)
         {
             IEnumService enumService = ServiceFactory.getService<IEnumService>();
             IIRReconciliationSchemeService iSchemeService = ServiceFactory.getService<IIRReconciliationSchemeService>();
             IRReconciliationSchemeDTO iRReconciliationSchemeDTO = iSchemeService.FindById(dm.id);
             iRReconciliationSchemeDTO.Ts = dm.ts;
             iRReconciliationSchemeDTO.AuditorId = null;
             iRReconciliationSchemeDTO.Auditor = string.Empty;
             iRReconciliationSchemeDTO.AuditDate = null;
             EnumItem itemByCode = enumService.GetEnumItembyCode("VoucherState", "00");
             iRReconciliationSchemeDTO.VoucherState = itemByCode;
             iRReconciliationSchemeDTO.Status = DTOStatus.Updated;
             iSchemeService.Update(iRReconciliationSchemeDTO);
             updateRequestValue(dm.modelKey, ctx, iRReconciliationSchemeDTO);
         }

         /// <summary>
         /// Stamps the current user and time as auditor. VoucherState is looked up by enum code
         /// VoucherState and item code 01.
         /// </summary>
         protected override void modelReview(DataModel dm, TreeCardRequestContext ctx)
         {
             IEnumService enumService = ServiceFactory.getService<IEnumService>();
             IIRReconciliationSchemeService iSchemeService = ServiceFactory.getService<IIRReconciliationSchemeService>();
             IRReconciliationSchemeDTO iRReconciliationSchemeDTO = iSchemeService.FindById(dm.id);
             iRReconciliationSchemeDTO.Ts = dm.ts;
             UserInfo currentUser = EAP.DataStruct.Context.TPContext.Current.User as UserInfo;
             iRReconciliationSchemeDTO.AuditorId = currentUser.PersonId;
             iRReconciliationSchemeDTO.Auditor = currentUser.PersonName;
             iRReconciliationSchemeDTO.AuditDate = DateTime.Now;
             EnumItem itemByCode = enumService.GetEnumItembyCode("VoucherState", "01");
             iRReconciliationSchemeDTO.VoucherState = itemByCode;
             iRReconciliationSchemeDTO.Status = DTOStatus.Updated;
             iSchemeService.Update(iRReconciliationSchemeDTO);
             updateRequestValue(dm.modelKey, ctx, iRReconciliationSchemeDTO);
         }

         /// <summary>
         /// Deletes the scheme using the client's ts, then moves the card to another scheme if one
         /// remains.
         /// </summary>
         protected override void modelDelete(DataModel dm, TreeCardRequestContext ctx)
         {
             IIRReconciliationSchemeService iSchemeService = ServiceFactory.getService<IIRReconciliationSchemeService>();
             IRReconciliationSchemeDTO iRReconciliationSchemeDTO = iSchemeService.FindById(dm.id);
             iRReconciliationSchemeDTO.Ts = dm.ts;
             iSchemeService.Delete(iRReconciliationSchemeDTO);

             //删除之后，重新返回一条
             string strSql = " SELECT ID  FROM IR_Reconciliation_Scheme where id <>'" + dm.id.ToString().Replace("'", "''") + "'  ORDER BY code";
             Object o = dbSession.findValue(strSql);
             // When the query finds nothing, the request value is left unchanged.
             if (o != DBNull.Value)
             {
                 IRReconciliationSchemeDTO newDto = iSchemeService.FindById(o);
                 updateRequestValue(dm.modelKey, ctx, newDto);
             }
         }

         /// <summary>
         /// 执行按钮是否可用
         /// </summary>
         /// <param name="ctx"></param>
         /// <returns></returns>
         public List<string> ManualExec(TreeCardRequestContext ctx)
         {
             // An empty list means execution may proceed; a failure is two strings, a status
             // followed by a message. Checking stops at the first stopped scheme: models A
             // (active) and B (stopped) return the stopped message. A non-null but empty
             // oprateModels returns an empty list.
             List<string> list = new List<string>();
             if (ctx.oprateModels != null)
             {
                 foreach(var item in ctx.oprateModels)
                 {
                     IIRReconciliationSchemeService iSchemeService = ServiceFactory.getService<IIRReconciliationSchemeService>();
                     IRReconciliationSchemeDTO iRReconciliationSchemeDTO = iSchemeService.FindById(item.id);
                     if (iRReconciliationSchemeDTO.IsStop=="1")
                     {
                         list.Add("失败");
                         list.Add("方案已停用，不允许执行");
                         return list;
                     }
                 }
             }
             else
             {
                 // A null oprateModels fails with the empty-id message.
                 list.Add("失败");
                 list.Add("id不能为空");
             }
             return list;
         }
         /// <summary>
         /// 停用
         /// </summary>
         /// <param name="ctx"></param>
         public void Stop(TreeCardRequestContext ctx)
         {
             // Each listed model is loaded, given the ts the client sent, set to IsStop "1" and
             // written by its own Update call, in list order. A null list does nothing.
             if (ctx.oprateModels != null)
             {
                 foreach (var item in ctx.oprateModels)
                 {
                     IIRReconciliationSchemeService iSchemeService = ServiceFactory.getService<IIRReconciliationSchemeService>();
                     IRReconciliationSchemeDTO iRReconciliationSchemeDTO = iSchemeService.FindById(item.id);
                     iRReconciliationSchemeDTO.Ts = item.ts;
                     iRReconciliationSchemeDTO.IsStop = "1";
                     iRReconciliationSchemeDTO.Status = DTOStatus.Updated;
                     iSchemeService.Update(iRReconciliationSchemeDTO);
                     updateRequestValue(item.modelKey, ctx, iRReconciliationSchemeDTO);
                 }
             }
         }

         /// <summary>
         /// 启用
         /// </summary>
         /// <param name="ctx"></param>
         public void Start(TreeCardRequestContext ctx)
         {
             // Mirrors Stop but sets IsStop "0", which moves the scheme back under the enabled
             // group in GetTree.
             if (ctx.oprateModels != null)
             {
                 foreach (var item in ctx.oprateModels)
                 {
                     IIRReconciliationSchemeService iSchemeService = ServiceFactory.getService<IIRReconciliationSchemeService>();
                     IRReconciliationSchemeDTO iRReconciliationSchemeDTO = iSchemeService.FindById(item.id);
                     iRReconciliationSchemeDTO.Ts = item.ts;
                     iRReconciliationSchemeDTO.IsStop = "0";
                     iRReconciliationSchemeDTO.Status = DTOStatus.Updated;
                     iSchemeService.Update(iRReconciliationSchemeDTO);
                     updateRequestValue(item.modelKey, ctx, iRReconciliationSchemeDTO);
                 }
             }
         }

         /// <summary>
         /// Returns an empty string for every request.
         /// </summary>
         public string GetQueryUrl(TreeCardRequestContext ctx)
         {
             return string.Empty;
         }

         /// <summary>
         /// Returns an empty string for any id and fylx.
         /// </summary>
         public string BeforeSave(string id, string fylx)
         {
             return string.Empty;
         }
    }

    /// <summary>
    /// Each attributed member links an IRReconciliationSchemeDTO property, named by propName, to a
    /// card field, named by fieldName. The two fields name the key and name columns, and the
    /// methods convert property values for the card.
    /// </summary>
    public class PlanVoHandler
    {
        [VoConvertParaAttribute(propName = "ID", option = ConvertParaEnum.keyColumn)]
        public string keyColum = "ID";

        [VoConvertParaAttribute(propName = "Name", option = ConvertParaEnum.nameColumn)]
        public string nameColum = "Name";

        /// <summary>
        /// Reconciliation rules pass through unchanged to the FromVoucherDetails grid that
        /// SaveTable reads back.
        /// </summary>
        [VDPropConvert(propName = "IRReconciliationSchemeDTO.ReconciliationRuleDetails", fieldName = "FromVoucherDetails")]
        public IList<IRReconciliationRuleDTO> getQtwd(IList<IRReconciliationRuleDTO> details)
        {
            return details;
        }

        /// <summary>
        /// Create-voucher rules pass through unchanged to the ToVoucherDetails grid that SaveTable
        /// reads back.
        /// </summary>
        [VDPropConvert(propName = "IRReconciliationSchemeDTO.CreateVoucherRuleDetails", fieldName = "ToVoucherDetails")]
        public IList<IRCreateVoucherRuleDTO> getSdgz(IList<IRCreateVoucherRuleDTO> details)
        {
            return details;
        }

        /// <summary>
        /// Turns stored default values into items for field fjsdgz. For ExpenseItem, SettleStyle
        /// and BankAccount, TCValue is used as one record id and the matching record's ID, Code and
        /// Name are added. BillType, TaxRate and BusiType keep only the raw value.
        /// </summary>
        [VDPropConvert(propName = "IRReconciliationSchemeDTO.DefaultValueDetails", fieldName = "fjsdgz")]
        public IList<IRDefaultValueVO> getSdgz(IList<IRDefaultValueDTO> details)
        {
            IList<IRDefaultValueVO> vos = new List<IRDefaultValueVO>();
            foreach (IRDefaultValueDTO defaultDto in details)
            {
                if (defaultDto.TCField == "ExpenseItem")
                {
                    IExpenseItemService expenseItemService = ServiceFactory.getService<IExpenseItemService>();
                    // The stored value is wrapped in single quotes with its own quotes doubled. If
                    // no expense item matches, no item is added for this field at all.
                    IList expenseItems = expenseItemService.FindList(" id in ('" + defaultDto.TCValue.Replace("'", "''") + "')");

                    IRDefaultValueVO vo = new IRDefaultValueVO();
                    foreach (ExpenseItemDTO expenseItemDTO in expenseItems)
                    {
                        vo.ID = expenseItemDTO.ID;
                        vo.Code = expenseItemDTO.Code;
                        vo.Name = expenseItemDTO.Name;
                        vo.Value = defaultDto.TCValue;
                        vo.FieldName = defaultDto.TCField;
                        vos.Add(vo);
                    }

                }

                else if (defaultDto.TCField == "BillType")
                {
                    IRDefaultValueVO vo = new IRDefaultValueVO();
                    vo.Value = defaultDto.TCValue;
                    vo.FieldName = defaultDto.TCField;
                    vos.Add(vo);
                }
                else if (defaultDto.TCField == "TaxRate")
                {
                    IRDefaultValueVO vo = new IRDefaultValueVO();
                    vo.Value = defaultDto.TCValue;
                    vo.FieldName = defaultDto.TCField;
                    vos.Add(vo);
                }
                else if (defaultDto.TCField == "SettleStyle")
                {
                    ISettleStyleService settleSrv = ServiceFactory.getService<ISettleStyleService>();
                    // Same lookup as for ExpenseItem, against settle styles; no match adds
                    // nothing.
                    IList settles = settleSrv.FindList(" id in ('" + defaultDto.TCValue.Replace("'", "''") + "')");

                    IRDefaultValueVO vo = new IRDefaultValueVO();
                    foreach (SettleStyleDTO settleDto in settles)
                    {
                        vo.ID = settleDto.ID;
                        vo.Code = settleDto.Code;
                        vo.Name = settleDto.Name;
                        vo.Value = defaultDto.TCValue;
                        vo.FieldName = defaultDto.TCField;
                        vos.Add(vo);
                    }

                }
                else if (defaultDto.TCField == "BankAccount")
                {
                    IBankAccountService bankAccountSrv = ServiceFactory.getService<IBankAccountService>();
                    // Same lookup against bank accounts; no match adds nothing.
                    IList banks = bankAccountSrv.FindList(" id in ('" + defaultDto.TCValue.Replace("'", "''") + "')");

                    IRDefaultValueVO vo = new IRDefaultValueVO();
                    foreach (BankAccountDTO bankDto in banks)
                    {
                        vo.ID = bankDto.ID;
                        vo.Code = bankDto.Code;
                        vo.Name = bankDto.Name;
                        vo.Value = defaultDto.TCValue;
                        vo.FieldName = defaultDto.TCField;
                        vos.Add(vo);
                    }

                }
                else if (defaultDto.TCField == "BusiType")
                {
                    IRDefaultValueVO vo = new IRDefaultValueVO();
                    vo.Value = defaultDto.TCValue;
                    vo.FieldName = defaultDto.TCField;
                    vos.Add(vo);
                }
            }
            // A default value whose TCField is none of the six handled names produces no entry.
            return vos;
        }

        [VDPropConvert(propName = "IRReconciliationSchemeDTO.IsStop", fieldName = "IsStop")]
        public string getisStop(string isStop)
        {
            // Only "1" shows as 是. "0", null or any other value shows as 否.
            if (isStop == "1")
            {
                return "是";
            }

            return "否";
        }

        [VDPropConvert(propName = "IRReconciliationSchemeDTO.SuccessCreateFlag", fieldName = "SuccessCreateFlag")]
        public string getSuccessCreateFlag(EnumItem successCreateFlag)
        {
            // The enum item's Id is what SaveTable later passes to getEnumItem to rebuild the
            // item.
            return successCreateFlag.Id;
        }
        [VDPropConvert(propName = "IRReconciliationSchemeDTO.ReconciliationDimension", fieldName = "ReconciliationDimension")]
        public string getftfs(EnumItem reconciliationDimension)
        {
            // Returns the Id that SaveTable passes back to getEnumItem for
            // ReconciliationDimension.
            return reconciliationDimension.Id;
        }
    }
}
