/*
 * Drives a two-grid reconciliation page: the first grid holds counterpart vouchers and the second
 * holds business vouchers, both filled from the reconciliation service once a scheme code is
 * chosen in the current search plan. InitControl reads the search plan into the shared spinfo
 * field before the base setup runs, and GetGridData reads that field later, so the grid query
 * depends on that order. LayoutControl reads the plan again and sets a hidden field that tells the
 * client script whether generated vouchers are receipts or payments. The AjaxPro methods run
 * ticking, unticking and batch generation through the service and turn business errors into
 * numeric string codes. A mutex function is registered during setup and released again by
 * logOutFunction.
 */
using System.Collections;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using Ufida.T.BAP.Web.Base;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.BAP.Web.Base.TongGrid;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.QueryExt.Interface;
using Ufida.T.EAP.SystemObject.TongGrid;
using Ufida.T.IR.DTO;
using Ufida.T.IR.Interface;
using Ufida.T.EAP.Mutex.Interface;

namespace Ufida.T.IR.UIP
{
    using DTO = Ufida.T.EAP.Domains.DTO;

    /// <summary>
    /// 双列式界面的Controller基类
    /// </summary>
    [ClientObjectAttribute("Ufida.T.IR.Client.IRInteReconciliationDoubleList")]
    public class IRInteReconciliationDoubleListController:DoubleListController<IIRInteReconciliationService, IRBankFlowOppVoucherDTO>, IAjaxable
    {
        /// <summary>
        /// Obtained when the controller instance is built and reused by InitControl, LayoutControl
        /// and RefreshGetDtoDoubleList to read search plans.
        /// </summary>
        private ISearchService searchService = ServiceFactory.getService<ISearchService>();
        /// <summary>
        /// Current search plan shared between methods: InitControl and LayoutControl fill it, and
        /// GetGridData reads it without a null check, so it must be set before grid data is
        /// requested.
        /// </summary>
        private SearchPlanInfo spinfo;

        /// <summary>
        /// Sent to the client as a hidden field. LayoutControl sets it to "AR" or "AP" from the
        /// chosen scheme's target voucher type; it stays unset when no scheme is chosen or the type
        /// is anything else.
        /// </summary>
        [HiddenFieldAttribute]

        public string hiddenGenVoucherVoucherTypeFlag;

        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            // The page's own script and the shared resource script are added after the base
            // scripts.
            AddJsFile("FI/IR/IRInteReconciliation/JS/IRInteReconciliationDoubleList.js");
            AddJsFile("FI/IR/JS/IR-resx.JS");
        }

        protected override void InitView(TongPage view)
        {
            base.InitView(view);
        }

        protected override IList<DTO>[] GetGridData()
        {
            // Slot 0 feeds the first grid and slot 1 feeds the second. Both start empty, so the
            // grids render with no rows when the query below is skipped.
            IList<DTO>[] retDTOs = new List<DTO>[2];
            retDTOs[0] = new List<DTO>();
            retDTOs[1] = new List<DTO>();
            //只有选择了流程方案才查询单据
            if (spinfo.SearchPlanItems["IRReconciliationSchemeDTO.Code"] != null && spinfo.SearchPlanItems["IRReconciliationSchemeDTO.Code"].BeginValue.Length > 0 && !Request["IsFirst"].Equals("Yes"))
            {

                // Reached only when the scheme code has a non-empty begin value and the request's
                // IsFirst parameter is not "Yes". The menu URL registered below carries
                // IsFirst=Yes, so opening the page from the menu shows empty grids until a search
                // is run.
                List<DTO> oppDTOs = new List<DTO>();
                List<DTO> tcDTOs = new List<DTO>();

                // The service fills both lists in one call, and their items are copied one by one
                // into the fixed result slots.
                this.CurrentService.FindRecoVoucherDtos(out oppDTOs, out tcDTOs);
                foreach (DTO oppDTO in oppDTOs)
                {
                    retDTOs[0].Add(oppDTO);
                }
                foreach (DTO tcDTO in tcDTOs)
                {
                    retDTOs[1].Add(tcDTO);
                }
            }

            return retDTOs;
        }

        protected override void InitControl()
        {
            // Read before base.InitControl so that spinfo is already set for GetGridData, which
            // dereferences it directly.
            spinfo = this.searchService.GetCurrentSearchPlan(this.SearchName, SearchStyle.Voucher);
            base.InitControl();
            // Both grids get the same settings: no separated layout, provider type 0 and quick
            // sums.
            this.GridInfo.EnableSeparate = false;
            this.GridInfo.ProviderType = 0;
            this.GridInfo.QuickSum = true;
            this.Grid2Info.EnableSeparate = false;
            this.Grid2Info.ProviderType = 0;
            this.Grid2Info.QuickSum = true;
            // The generic Save action is hidden; changes go through the tick and untick AJAX
            // actions instead.
            this.UiFunction.SetFunction("Save", FunctionState.Hide);
            // Once the period is carried forward, all four tick and untick actions are hidden so
            // the client cannot start them.
            if (this.IsPeriodCarried)
            {
                this.UiFunction.SetFunction("AutoTick,HandTick,AutoUnTick,HandUnTick", FunctionState.Hide);
            }

            this.GridInfo.ShowRowCheckBox = true;
            this.Grid2Info.ShowRowCheckBox = true;

            // Both grids are read-only for row structure: no adding, copying, deleting or
            // inserting, no assist toolbar, and no blank rows appended.
            this.GridInfo.AllowAdd = false;
            this.Grid2Info.AllowAdd = false;
            this.GridInfo.AllowCopy = false;
            this.Grid2Info.AllowCopy = false;
            this.GridInfo.AllowCopyNew = false;
            this.Grid2Info.AllowCopyNew = false;
            this.GridInfo.AllowDelete = false;
            this.Grid2Info.AllowDelete = false;
            this.GridInfo.AllowInsert = false;
            this.Grid2Info.AllowInsert = false;
            this.GridInfo.ShowAssistToolBar = false;
            this.Grid2Info.ShowAssistToolBar = false;
            this.GridInfo.EmptyRowCount = 0;
            this.Grid2Info.EmptyRowCount = 0;
            this.GridInfo.AllowSorting = true;
            // Sorting is switched on both for the grid as a whole and for every column of each
            // grid.
            for (int i = 0; i < GridInfo.Columns.Count; i++)
            {
                GridInfo.Columns[i].AllowSorting = true;
            }
            this.Grid2Info.AllowSorting = true;
            for (int i = 0; i < Grid2Info.Columns.Count; i++)
            {
                Grid2Info.Columns[i].AllowSorting = true;
            }
            ((DTO)GridInfo).SetFieldValue("ColumnForSaveOrder", string.Empty);
            ((DTO)Grid2Info).SetFieldValue("ColumnForSaveOrder", string.Empty);
            // Registers this page's menu URL under a function code with the mutex service.
            // logOutFunction, here and in the search controller, releases the same URL and code,
            // so all of these strings must stay identical.
            ServiceFactory.getService<IMutex>().RegisterFunction(@"BAPView/DoubleList.aspx?sysId=ARAP&mId=arap0602&pId=doubleListView&SourceType=FromMenu&IsFirst=Yes&taskID=%E6%99%BA%E8%83%BD%E5%AF%B9%E8%B4%A6%E7%94%9F%E5%8D%95", "ARAP06020201");
        }

        protected override string GridTitle
        {
            get
            {
                // The service works out the title from both grid names; "Opp" selects the first
                // grid's side, while Grid2Title passes "Tc" for the second.
                return ServiceFactory.getService<IIRInteReconciliationService>().GetGridTitleByGridName(((DTO)this.GridInfo).Name, ((DTO)this.Grid2Info).Name, "Opp");
            }
        }

        protected override string Grid2Title
        {
            get
            {
                return ServiceFactory.getService<IIRInteReconciliationService>().GetGridTitleByGridName(((DTO)this.GridInfo).Name, ((DTO)this.Grid2Info).Name, "Tc");
            }
        }

        protected override void LayoutControl()
        {
            // Reads the search plan again instead of relying on the copy taken in InitControl.
            spinfo = this.searchService.GetCurrentSearchPlan(this.SearchName, SearchStyle.Voucher);

            //初始化对账完成日期
            string ReconciliationDate = string.Empty;
            // Builds a range text from the statement date item. Begin A and end B give "A-B",
            // begin only gives "A", and end only gives "-B".
            if (spinfo.SearchPlanItems["IRBankAccountStatementDTO.VoucherDate"] != null)
            {
                //如果有起始日期,取起始日期
                if (!string.IsNullOrEmpty(spinfo.SearchPlanItems["IRBankAccountStatementDTO.VoucherDate"].BeginValue))
                {
                    ReconciliationDate = spinfo.SearchPlanItems["IRBankAccountStatementDTO.VoucherDate"].BeginValue;
                }
                //如果有终止日期，取终止日期
                if (!string.IsNullOrEmpty(spinfo.SearchPlanItems["IRBankAccountStatementDTO.VoucherDate"].EndValue))
                {
                    ReconciliationDate = ReconciliationDate + "-" + spinfo.SearchPlanItems["IRBankAccountStatementDTO.VoucherDate"].EndValue;
                }
            }

            //初始化要传入JS里面的可生成的单据类型
            if ((spinfo.SearchPlanItems["IRReconciliationSchemeDTO.Code"] != null) && (spinfo.SearchPlanItems["IRReconciliationSchemeDTO.Code"].BeginValue.Length > 0))
            {
                // The FindByCode result is dereferenced directly, so the chosen code must match an
                // existing scheme.
                string toVoucher = ServiceFactory.getService<IIRReconciliationSchemeService>().FindByCode(spinfo.SearchPlanItems["IRReconciliationSchemeDTO.Code"].BeginValue).ToVoucher;
                if (toVoucher == "ArapReceiveVoucher")
                {
                    this.hiddenGenVoucherVoucherTypeFlag = "AR";
                }
                else if (toVoucher == "ArapPaymentVoucher")
                {
                    this.hiddenGenVoucherVoucherTypeFlag = "AP";
                }
            }
        }

        protected override void RegisterClientEvent()
        {
            base.RegisterClientEvent();
            // Both grids use the same client handler names for row selection and toolbar display.
            this.GridInfo.OnRowSelect = "OnRowSelect";
            this.Grid2Info.OnRowSelect = "OnRowSelect";

            this.GridInfo.OnToolbarShow = "OnToolbarShowHandler";
            this.Grid2Info.OnToolbarShow = "OnToolbarShowHandler";
        }

        /// <summary>
        /// Left empty, so this page adds no state handling of its own.
        /// </summary>
        protected override void SetState()
        {
        }

        /// <summary>
        /// Copies the column layout of gridInfo1 onto gridInfo2. For each gridInfo1 column, in
        /// order, the gridInfo2 column with the same name takes its visibility and title and is
        /// kept; gridInfo2 columns with no namesake are dropped. Example: first A,B,C and second
        /// C,D,A leave the second as A,C.
        /// </summary>
        public void SetColumnByColSet(TableInfo gridInfo1, TableInfo gridInfo2)
        {
            IList<TableColumnInfo> sortedGridInfo2Columns = new List<TableColumnInfo>();
            foreach (TableColumnInfo column1 in gridInfo1.Columns)
            {
                foreach (TableColumnInfo column2 in gridInfo2.Columns)
                {
                    if (((DTO)column2).Name.Equals(((DTO)column1).Name))
                    {
                        column2.Visible = column1.Visible;
                        column2.Title = column1.Title;
                        sortedGridInfo2Columns.Add(column2);
                        // Only the first matching gridInfo2 column is taken for each gridInfo1
                        // column.
                        break;
                    }
                }
            }
            // Clearing and refilling happen only after both loops finish, so the inner loop never
            // enumerates a collection that is being changed.
            gridInfo2.Columns.Clear();
            foreach (TableColumnInfo column2 in sortedGridInfo2Columns)
            {
                gridInfo2.Columns.Add(column2);
            }
        }

        public AjaxActionDictionary GetAjaxActionDictionary()
        {
            // Maps each client action name to its handler object. The names match the toolbar
            // functions that InitControl hides after period carry-forward.
            AjaxActionDictionary ajaxActionDictionary = new AjaxActionDictionary();

            ajaxActionDictionary.AddAction("AutoTick", new IRAutoTickAjaxAction());
            ajaxActionDictionary.AddAction("AutoUnTick", new IRAutoUnTickAjaxAction());
            ajaxActionDictionary.AddAction("HandTick", new IRHandTickAjaxAction());
            ajaxActionDictionary.AddAction("HandUnTick", new IRHandUnTickAjaxAction());

            return ajaxActionDictionary;
        }

        #region 后台方法

        [AjaxPro.AjaxMethod]
        public List<string> AutoTick(string oppVoucherIDs, string tcVoucherIDs)
        {
            IIRInteReconciliationService irInteRecService = ServiceFactory.getService<IIRInteReconciliationService>();
            // Returns a one-element list: "0" on success, "-2" or "-3" for the two recognised
            // business error codes, and "-1" for any other BusinessException. Exceptions of other
            // types propagate to the caller.
            List<string> retStrings = new List<string>();
            try
            {
                irInteRecService.AutoTick();
                retStrings.Add("0");
            }
            catch (BusinessException ex)
            {
                if (ex.ErrorCode.Equals("IR_IRInteReconciliation_00009"))
                {
                    retStrings.Add("-2");
                }
                else if (ex.ErrorCode.Equals("IR_IRInteReconciliation_00010"))
                {
                    retStrings.Add("-3");
                }
                else
                {
                    retStrings.Add("-1");
                }
            }

            return retStrings;
        }

        /// <summary>
        /// 手工对账
        /// </summary>
        /// <param name="oppVoucherIDs">对方对账的单据ID(用&连接)</param>
        /// <param name="tcVoucherIDs">业务对账的单据ID(用&连接)</param>
        /// <returns>【0:成功】【-1:失败】【-2:会计期间已经结转】【-3:来源日期不符合该会计期间日期范围】</returns>
        [AjaxPro.AjaxMethod]
        public List<string> HandTick(string oppVoucherIDs, string tcVoucherIDs)
        {
            IIRInteReconciliationService irInteRecService = ServiceFactory.getService<IIRInteReconciliationService>();
            List<string> retStrings = new List<string>();
            try
            {
                // The &-joined ID strings are handed to the service as they are, and the error
                // codes are mapped the same way as in AutoTick.
                irInteRecService.HandTick(oppVoucherIDs, tcVoucherIDs);
                retStrings.Add("0");
            }
            catch (BusinessException ex)
            {
                if (ex.ErrorCode.Equals("IR_IRInteReconciliation_00009"))
                {
                    retStrings.Add("-2");
                }
                else if (ex.ErrorCode.Equals("IR_IRInteReconciliation_00010"))
                {
                    retStrings.Add("-3");
                }
                else
                {
                    retStrings.Add("-1");
                }
            }

            return retStrings;
        }

        /// <summary>
        /// 取消对账
        /// </summary>
        /// <param name="schemeCode">方案编码</param>
        /// <param name="oppVoucherIDs">对方对账的单据ID(用&连接)</param>
        /// <param name="tcVoucherIDs">业务对账的单据ID(用&连接)</param>
        /// <returns>【0:成功】【-1:失败】【-2:会计期间已经结转】【-3:来源日期不符合该会计期间日期范围】</returns>
        [AjaxPro.AjaxMethod]
        public List<string> UnTick(string schemeCode, string oppVoucherIDs, string tcVoucherIDs)
        {
            IIRInteReconciliationService irInteRecService = ServiceFactory.getService<IIRInteReconciliationService>();
            List<string> retStrings = new List<string>();
            try
            {
                // Error codes are mapped the same way as in AutoTick and HandTick.
                irInteRecService.UnTick(schemeCode, oppVoucherIDs, tcVoucherIDs);
                retStrings.Add("0");
            }
            catch (BusinessException ex)
            {
                if (ex.ErrorCode.Equals("IR_IRInteReconciliation_00009"))
                {
                    retStrings.Add("-2");
                }
                else if (ex.ErrorCode.Equals("IR_IRInteReconciliation_00010"))
                {
                    retStrings.Add("-3");
                }
                else
                {
                    retStrings.Add("-1");
                }
            }

            return retStrings;
        }

        /// <summary>
        /// 批量生成单据
        /// </summary>
        /// <param name="schemeCode">方案编码</param>
        /// <param name="oppVoucherIDSettleStyleIDs">对方单据ID与结算方式ID(用逗号连接)</param>
        /// <returns>生成结果</returns>
        [AjaxPro.AjaxMethod]
        public Dictionary<string, int> BatchGenVoucher(string schemeCode, string[] oppVoucherIDSettleStyleIDs)
        {
            IIRInteReconciliationService irInteRecService = ServiceFactory.getService<IIRInteReconciliationService>();
            Dictionary<int, int> createdVoucherIDWithSettleID = new Dictionary<int, int>();
            // Each entry has the form "voucherID,settleStyleID". Example: "15,3" adds 15→3; "15,x"
            // adds 15→0 because a failed parse sets styleID to 0; "y,3" is skipped. An entry
            // without a comma throws IndexOutOfRangeException, and a repeated voucher ID makes
            // Dictionary.Add throw ArgumentException.
            foreach (string voucherIDStyleIDStr in oppVoucherIDSettleStyleIDs)
            {
                string[] oppVoucherIDStyleID = voucherIDStyleIDStr.Split(',');
                int styleID = 0;
                int.TryParse(oppVoucherIDStyleID[1], out styleID);
                int ID;
                if (int.TryParse(oppVoucherIDStyleID[0], out ID))
                {
                    createdVoucherIDWithSettleID.Add(ID, styleID);
                }
            }

            return irInteRecService.BatchGenVoucher(schemeCode, createdVoucherIDWithSettleID);
        }


        [AjaxPro.AjaxMethod]
        public Dictionary<string, int> testGenVoucher(string oppVoucherIDSettleStyleIDs)
        {
            IIRInteReconciliationService irInteRecService = ServiceFactory.getService<IIRInteReconciliationService>();
            return irInteRecService.testReconciliationDocument(null, null);
        }

        #region  对账界面获取双列表格专用
        /// <summary>
        /// 刷新对账界面获取双列表格
        /// </summary>
        /// <returns></returns>
        [AjaxPro.AjaxMethod]
        public Dictionary<string, object> RefreshGetDtoDoubleList()
        {
            IList<DTO>[] retDTOs = new List<DTO>[2];
            retDTOs[0] = new List<DTO>();
            retDTOs[1] = new List<DTO>();
            UFTable oppTable;
            UFTable tcTable;

            // Fetches both sides as UFTables and converts them to typed DTO lists. Counterpart
            // rows go to slot 0 and business rows to slot 1, the same layout GetGridData uses.
            this.CurrentService.FindCheckAccountTable(out oppTable, out tcTable);
            IList oppDTOs = oppTable.getDTOs(new IRBankFlowOppVoucherDTO(), UFTable.DataFormat.UFTable);
            IList tcDTOs = tcTable.getDTOs(new IRRecPayAccountVoucherDTO(), UFTable.DataFormat.UFTable);

            foreach (IRBankFlowOppVoucherDTO oppDTO in oppDTOs)
            {
                retDTOs[0].Add(oppDTO);
            }
            foreach (IRRecPayAccountVoucherDTO tcDTO in tcDTOs)
            {
                retDTOs[1].Add(tcDTO);
            }


            string sourceDate = string.Empty;
            // This local hides the spinfo field and reads a different, named search plan. Its
            // source-date range text is built the same way as in LayoutControl: "A-B", "A", or
            // "-B".
            SearchPlanInfo spinfo = this.searchService.GetCurrentSearchPlan("CS_BankCheckAccountDoubleList", SearchStyle.Voucher);

            if (spinfo.SearchPlanItems["BankCheckAccountDTO.SourceDate"] != null)
            {
                //如果有起始日期,取起始日期
                if (!string.IsNullOrEmpty(spinfo.SearchPlanItems["BankCheckAccountDTO.SourceDate"].BeginValue))
                {
                    sourceDate = spinfo.SearchPlanItems["BankCheckAccountDTO.SourceDate"].BeginValue;
                }
                //如果有终止日期，取终止日期
                if (!string.IsNullOrEmpty(spinfo.SearchPlanItems["BankCheckAccountDTO.SourceDate"].EndValue))
                {
                    sourceDate = sourceDate + "-" + spinfo.SearchPlanItems["BankCheckAccountDTO.SourceDate"].EndValue;
                }
            }

            string acountCode = string.Empty;

            string acountName = string.Empty;

            // The result carries the grid data under "data" and the date text under "sourceDate".
            // accountCode and accountName come from locals that stay empty, so both keys, like
            // IsDebit, are sent as empty strings.
            Dictionary<string, object> retValue = new Dictionary<string, object>();
            retValue["data"] = retDTOs;
            retValue["IsDebit"] = string.Empty;
            if (string.IsNullOrEmpty(sourceDate))
            {
                retValue["sourceDate"] = string.Empty;
            }
            else
            {
                retValue["sourceDate"] = sourceDate;
            }
            if (string.IsNullOrEmpty(acountCode))
            {
                retValue["accountCode"] = string.Empty;
            }
            else
            {
                retValue["accountCode"] = acountCode;
            }
            if (string.IsNullOrEmpty(acountName))
            {
                retValue["accountName"] = string.Empty;
            }
            else
            {
                retValue["accountName"] = acountName;
            }
            return retValue;
        }
        #endregion

        /// <summary>
        /// 内部结构，封装结算方式的属性
        /// </summary>
        public struct AAStruct
        {
            /// <summary>
            /// Carries a settlement style's id, code and name to the client as a plain value.
            /// </summary>
            public int id;
            public string code;
            public string name;
            public AAStruct(int _id, string _code, string _name)
            {
                this.id = _id;
                this.code = _code;
                this.name = _name;
            }
        }
        /// <summary>
        /// 获取默认结算方式
        /// </summary>
        [AjaxPro.AjaxMethod]
        public Dictionary<string, AAStruct> GetDefaultSettleStyle()
        {

            IIRInteReconciliationSettlementInfoSettingService service = ServiceFactory.getService<IIRInteReconciliationSettlementInfoSettingService>();
            Dictionary<string, AAStruct> s = new Dictionary<string, AAStruct>();
            Ufida.T.AA.DTO.SettleStyleDTO d = new Ufida.T.AA.DTO.SettleStyleDTO();
            //取银行对账的结算设置
            IRInteReconciliationSettlementInfoSettingDTO dto = service.FindByCode("BEI06");
            if (dto != null && dto.SettleStyle != null)
            {
                d = dto.SettleStyle;
                // The ID goes through its text form to reach int, so int.Parse throws if that text
                // is not an integer.
                s.Add("100", new AAStruct(int.Parse(d.ID.ToString()), d.Code.ToString(), d.Name.ToString()));
            }
            return s;
        }
        #endregion

        /// <summary>
        /// 根据流程方案获取单据类型的方法
        /// </summary>
        /// <param name="schemeCode">流程方案编码</param>
        /// <returns>单据类型的编码【以逗号间隔】</returns>
        [AjaxPro.AjaxMethod]
        public string GetSchemeFromVoucher(string schemeCode)
        {
            IIRReconciliationSchemeService reconciliationService = ServiceFactory.getService<IIRReconciliationSchemeService>();
            IRReconciliationSchemeDTO schemeDTO = reconciliationService.FindByCode(schemeCode);
            // An unknown scheme code yields an empty string rather than a null lookup result.
            if (schemeDTO != null)
            {
                return schemeDTO.FromVoucher;
            }
            return string.Empty;
        }

        /// <summary>
        /// 获取打开单据的视图集编码
        /// </summary>
        /// <param name="schemeCode">流程方案</param>
        /// <returns></returns>
        [AjaxPro.AjaxMethod]
        public string GetViewSetCodeFromSchemeCode(string schemeCode)
        {
            return ServiceFactory.getService<IIRInteReconciliationService>().GetViewSetCodeFromSchemeCode(schemeCode);
        }

        [AjaxPro.AjaxMethod]
        public string GetVoucherAmountFieldByGridNames(string oppGridName, string tcGridName, string oppOrTc)
        {
            // A plain pass-through to the service, like the other scheme lookups around it.
            return ServiceFactory.getService<IIRInteReconciliationService>().GetVoucherAmountFieldByGridNames(oppGridName, tcGridName, oppOrTc);
        }

        /// <summary>
        /// 获取来源单据类型名称
        /// </summary>
        /// <param name="schemeCode"></param>
        /// <returns></returns>
        [AjaxPro.AjaxMethod]
        public string GetToVoucherTitleFromSchemeCode(string schemeCode)
        {
            return ServiceFactory.getService<IIRInteReconciliationService>().GetToVoucherTitleFromSchemeCode(schemeCode);
        }

        /// <summary>
        /// 获取服务端Log文件地址
        /// </summary>
        /// <returns></returns>
        [AjaxPro.AjaxMethod]
        public string GetServerDir()
        {
            string dir = string.Empty;
            // Builds the log file path from the application base directory. If that text,
            // lower-cased, contains "website" anywhere, UserFiles is appended directly; otherwise
            // website\UserFiles is appended. Example: a base ending in "\WebSite\" gives
            // "...\WebSite\UserFiles\IRBatCreateVoucherLog.txt", and one ending in "\App\" gives
            // "...\App\website\UserFiles\IRBatCreateVoucherLog.txt". The base is assumed to end
            // with a separator, and the file's existence is not checked.
            dir = System.AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
            if (dir.ToLower().Contains("website"))
            {
                dir = dir + "UserFiles\\";
            }
            else
            {
                dir = dir + "website\\UserFiles\\";
            }
            return dir + "IRBatCreateVoucherLog.txt";
        }

        /// <summary>
        /// 获取生成时的规则
        /// </summary>
        /// <param name="schemeCode"></param>
        /// <returns>【first】代表自动匹配 【second】代表催对账</returns>
        [AjaxPro.AjaxMethod]
        public string GetCreateRuleFromSchemeCode(string schemeCode)
        {
            return ServiceFactory.getService<IIRInteReconciliationService>().GetCreateRuleFromSchemeCode(schemeCode);
        }

        /// <summary>
        /// 获取已经生成或删除的对方业务单据ID
        /// </summary>
        /// <param name="schemeCode"></param>
        /// <returns></returns>
        [AjaxPro.AjaxMethod]
        public string GetCreatedOppVoucherIDs(string schemeCode)
        {
            return ServiceFactory.getService<IIRInteReconciliationService>().GetCreatedOppVoucherIDs(schemeCode);
        }

        [AjaxPro.AjaxMethod]
        public void logOutFunction()
        {
            // Releases the registration made in InitControl; the URL and function code must match
            // it exactly.
            ServiceFactory.getService<IMutex>().LogoutFunction(@"BAPView/DoubleList.aspx?sysId=ARAP&mId=arap0602&pId=doubleListView&SourceType=FromMenu&IsFirst=Yes&taskID=%E6%99%BA%E8%83%BD%E5%AF%B9%E8%B4%A6%E7%94%9F%E5%8D%95", "ARAP06020201");
        }
    }
}
