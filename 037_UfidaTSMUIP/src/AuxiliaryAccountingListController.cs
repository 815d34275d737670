/*
 * Builds the auxiliary-accounting setup page. The page shows a grid of fixed rows (AAType 0) and
 * extended rows, which is loaded through AJAX and saved back through IAuxiliaryAcconting. FindPage
 * reads the account table and FrozenAuxiliaryAccounting copies the fixed rows.
 * ExtandAuxiliaryAccounting lays out up to ten numbered ExAuxAcc slots and, as a side effect,
 * fills the shared dropDownSource table, so FindPage must run before dropDownSource is read.
 * SaveAction turns the client grid back into DTOs, keeps the stored version of any account already
 * in use, saves, then resets caches and the summary set. Usage checks go through
 * IsAuxiliaryAccountUsed, which asks the dictionary store and every loaded business service.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.WebControls;
using Ufida.T.EAP.WebControls.Grid;
using Ufida.T.BAP.Web;
using Ufida.T.BAP.Web.Base;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.BAP.Web.Base.ObjectInfo;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.BAP.Base;
using Ufida.T.SM.AuxAccounting.Interface;
using Ufida.T.SM.AuxAccounting.DTO;
using Ufida.T.SM.FunctionEnableSetting.DTO;
using Ufida.T.SM.FunctionEnableSetting.Interface;

using Lanmeria.EAP.TSystem.Web.UI;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;
using Lanmeria.EAP.TSystem.Web.UI.HtmlControls;
using Smart.Web.UI.WebControls;
using AjaxPro;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Util;
using Ufida.T.EAP.Mutex.Interface;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.BAP.Sev;
using Ufida.T.EAP.Logging;
using Ufida.T.AA.Interface.UserDefineArticle;


namespace Ufida.T.SM.UIP
{
    [ClientObject("Ufida.T.SM.Client.AuxiliaryAccounting")]
    public class AuxiliaryAccountingListController : ReadonlyListController<IEntityService<Domains.DTO>, Domains.DTO>
    {
        private ILog log = LogManager.GetLogger(typeof(AuxiliaryAccountingListController));
        /// <summary>
        /// Resolved once per controller instance; FindPage, the dictionary usage check and
        /// SaveAction all go through it.
        /// </summary>
        private IAuxiliaryAcconting AAcc = ServiceFactory.getService<IAuxiliaryAcconting>();

        /// <summary>
        /// Set from the view in CollectControls; save and cancel are dereferenced in InitCulture,
        /// so the view must supply them as Buttons or those lines throw.
        /// </summary>
        private PlaceHolder tipContainer;
        private Button save;
        private Button cancel;

        protected override string PageTitle
        {
            get
            {
                return ResourceHelper.GetResourceValue("Account", "AuxiliaryAccountingSetting");
            }
        }

        public override string MenuTitle
        {
            get
            {
                return PageTitle;
            }
        }

        protected override void CollectControls(Dictionary<string, Control> viewControls)
        {
            base.CollectControls(viewControls);
            tipContainer = viewControls["tips"] as PlaceHolder;
            save = viewControls["save"] as Button;
            cancel = viewControls["cancel"] as Button;
        }

        protected override void Init(ControllerContext context)
        {
            base.Init(context);
            this.UiFunction = new CustomItemUiFunction();
            this.ClientContext = new ClientContext.NonClientContext();
        }

        protected override void InitTemplateInfo()
        {
            base.InitTemplateInfo();
            this.HasHelpLink = false;
        }

        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            this.AddJsFile("SM/AuxiliaryAccounting/js/AuxiliaryAccountingList.js");
            string[] arrModule = { "Account" };
            ResourceHelper_RWS.RegisterJSResource(this.View, arrModule);
        }

        /// <summary>
        /// Left empty so no toolbar items are added; the page saves through the save and cancel
        /// buttons that InitCulture makes visible.
        /// </summary>
        protected override void InitFunction()
        {
        }

        protected override void InitControl()
        {
            base.InitControl();
        }

        protected override void InitCulture()
        {
            // Both buttons are forced visible and labelled from the Common resources.
            this.save.Visible = true;
            this.cancel.Visible = true;
            this.save.Text = this.GetGlobalResourceObject("Common", "CommonSave").ToString();
            this.cancel.Text = this.GetGlobalResourceObject("Common", "CommonCancel").ToString();
        }

        protected override void SaveStateToView()
        {
            base.SaveStateToView();
        }

        protected override void InitGrid()
        {
            // AfterGridLoad and OnValueChanged are client functions named only by string, so
            // renaming them in AuxiliaryAccountingList.js breaks the hookup.
            this.Grid.RowHeaderVisible = true;

            this.Grid.AfterLoadGrid = "AfterGridLoad";
            Grid.ShowRowCheckBox = false;
            this.Grid.ReadOnly = false;
            this.Grid.OnValueChange = "OnValueChanged";

            //启用
            CheckBoxColumn isApply = new CheckBoxColumn();
            // Bound to the isapply field that SaveAction reads back through Convert.ToBoolean on
            // its string form.
            isApply.ColumnName = "isapply";
            isApply.HeaderText = this.GetGlobalResourceObject("Account", "Account2019").ToString();
            this.Grid.Columns.Add(isApply);

            //名称
            TextBoxColumn title = new TextBoxColumn();
            title.ColumnName = "title";
            title.HeaderText = this.GetGlobalResourceObject("Account", "AuxiliaryAccounting").ToString();
            title.ReadOnly = false;
            title.AllowNull = false;
            // SaveAction copies title only for applied rows; the 30-character limit is set on the
            // editor.
            title.MaxLength = 30;
            title.Width = new Unit(145);
            this.Grid.Columns.Add(title);

            //关联信息
            RefComboColumn refInfo = new RefComboColumn();
            refInfo.ColumnName = "recordtitle";
            refInfo.HeaderText = this.GetGlobalResourceObject("Account", "AssBaseInfo").ToString();
            refInfo.AllowNull = false;
            refInfo.ReadOnly = false;

            refInfo.ColumnType = "RefComboBox";

            refInfo.DropDownStyle = EnumDropDownStyle.DropDownList;
            refInfo.AutoLoadData = true;
            refInfo.AllowAdd = false;

            refInfo.Width = new Unit(150);
            refInfo.OnRefChanged = "OnRefChanged";


            // EnumItems is left empty; the editor's BeforeDataLoad attribute names the client
            // function LoadDropDownData, and LoadDataAction separately sends dropDownSource under
            // the key DropDownSource.
            refInfo.EnumName = "aa";
            refInfo.EnumItems = new List<EnumItem>();
            RefComboBox refCombo = refInfo.ControlEditor as RefComboBox;
            refCombo.AllowAdd = false;
            refCombo.Attributes["BeforeDataLoad"] = "LoadDropDownData";
            refCombo.ShowEmptyRow = false;

            this.Grid.Columns.Add(refInfo);
            // Hidden columns carry the per-row keys SaveAction reads back (id, aatype, name,
            // dtoName, dtoID, description), plus indexorder.
            Dictionary<string, string> list = new Dictionary<string, string>();
            list.Add("id", "id");
            list.Add("aatype", "aatype");
            list.Add("name", "name");
            list.Add("indexorder", "indexorder");
            list.Add("dtoName", "dtoName");
            list.Add("dtoID", "dtoID");
            list.Add("description", "description");
            foreach (var item in list)
            {
                TongColumn tc = new TongColumn(item.Key, item.Value);
                tc.Visible = false;
                this.Grid.Columns.Add(tc);
            }
        }

        /// <summary>
        /// Empty overrides leave out the base pager, client events, page size and column set;
        /// FindPage ignores its paging arguments and returns every row in one call.
        /// </summary>
        protected override void RenderPagingControl()
        {
        }

        protected override void RegisterClientEvent()
        {
        }

        public override void SetPageSize()
        {
        }

        protected override void InitColumnSet()
        {
        }

        /// <summary>
        /// Defines the four columns InitDropDownData fills: the linked DTO ID, its DTO name as
        /// Code, the description as Name, and aatype.
        /// </summary>
        private void InitDropDownDataCol()
        {
            dropDownSource.Columns.Add("ID");
            dropDownSource.Columns.Add("Code");
            dropDownSource.Columns.Add("Name");
            dropDownSource.Columns.Add("aatype");
        }

        /// <summary>
        /// Copies each fixed row whose Visible flag isn't "false" into dt and turns Visible into an
        /// edit flag: applied rows become false (locked) and unapplied rows become true. Rows
        /// already marked invisible are dropped. The comparisons use the string form, so true and
        /// false match in any case.
        /// </summary>
        private void FrozenAuxiliaryAccounting(DataTable dt, DataRow[] drs)
        {
            foreach (DataRow dr in drs)
            {
                if (!dr["Visible"].ToString().Equals("false", StringComparison.OrdinalIgnoreCase))
                {
                    if (dr["isApply"].ToString().Equals("true", StringComparison.OrdinalIgnoreCase))
                    {
                        dr["Visible"] = false;
                    }
                    else
                        dr["Visible"] = true;

                    dt.ImportRow(dr);
                }
            }

        }

        /// <summary>
        /// Lays out extended rows as numbered slots ExAuxAcc1, ExAuxAcc2 and so on. Applied
        /// accounts keep their own slot. Each remaining candidate row becomes an unapplied
        /// placeholder in the next free slot and is also added to dropDownSource as a choice.
        /// </summary>
        private void ExtandAuxiliaryAccounting(DataTable dt, DataRow[] drs)
        {
            //显示已启用的扩展科目和可启用的扩展科目
            InitDropDownDataCol();
            Hashtable ExtandDic = new Hashtable();

            // First pass registers up to ten applied rows under their own names. Any that are
            // already used get Visible false, which locks them in the grid and also keeps them out
            // of the second pass.
            int index = 1;
            //获取已经启用的扩展科目
            foreach (DataRow dr in drs)
            {
                if (!dr["Visible"].ToString().Equals("false", StringComparison.OrdinalIgnoreCase) && dr["isApply"].ToString().Equals("true", StringComparison.OrdinalIgnoreCase) && index <= 10)
                {
                    //判断是否被使用
                    if (IsAuxiliaryAccountUsed(dr["Name"].ToString()))
                    {
                        dr["Visible"] = false;
                    }
                    // Hashtable.Add throws if two applied rows share a name.
                    ExtandDic.Add(dr["name"].ToString(), dr);
                    index += 1;
                }
            }
            // Slot numbering restarts at 1 for the second pass, and index only moves forward, so
            // each candidate takes the next free slot after the previous one.
            index = 1;
            foreach (DataRow dr in drs)
            {
                if (!dr["Visible"].ToString().Equals("false", StringComparison.OrdinalIgnoreCase))
                {
                    bool isEnabled = false;
                    bool isAdded = false;
                    // Example: applied rows ExAuxAcc1 and ExAuxAcc3 plus candidates A and B. A
                    // skips taken slot 1 and becomes placeholder ExAuxAcc2; B skips slot 3 and
                    // becomes ExAuxAcc4.
                    while (index <= 10)
                    {
                        // An applied row finds itself in the dictionary, so it gets no
                        // placeholder, does not move index and adds no drop-down entry.
                        if (ExtandDic[dr["Name"].ToString()] != null)
                        {
                            isEnabled = true;
                            break;
                        }
                        if (ExtandDic["ExAuxAcc" + index.ToString()] != null)
                        {
                            index += 1;
                            continue;
                        }

                        // The placeholder is created with dt.NewRow but not added to dt here; it
                        // lives only in ExtandDic until the final loop copies it. Its description
                        // takes the candidate's recordtitle.
                        DataRow temp = dt.NewRow();
                        temp["Title"] = ResourceHelper.GetResourceValue("Account", "ExtandAuxiliaryAccounting") + index.ToString();
                        temp["isApply"] = false;
                        temp["aatype"] = dr["aatype"];
                        temp["id"] = dr["id"];
                        temp["Visible"] = true;//允许编辑
                        temp["name"] = "ExAuxAcc" + index.ToString();
                        temp["dtoName"] = dr["dtoName"];
                        temp["dtoID"] = dr["dtoID"];
                        temp["description"] = dr["recordtitle"];
                        ExtandDic.Add("ExAuxAcc" + index.ToString(), temp);
                        index += 1;
                        isAdded = true;
                        break;
                    }
                    if (isEnabled)
                    {
                        continue;
                    }
                    // Once slots 1 to 10 are taken, further candidates still get a slot
                    // (ExAuxAcc11 onward), but with Visible false, so they show as locked.
                    if (!isAdded)
                    {
                        DataRow temp = dt.NewRow();
                        temp["Title"] = ResourceHelper.GetResourceValue("Account", "ExtandAuxiliaryAccounting") + index.ToString();
                        temp["isApply"] = false;
                        temp["aatype"] = dr["aatype"];
                        temp["id"] = dr["id"];
                        temp["Visible"] = false;
                        temp["name"] = "ExAuxAcc" + index.ToString();
                        temp["dtoName"] = dr["dtoName"];
                        temp["dtoID"] = dr["dtoID"];
                        temp["description"] = dr["recordtitle"];
                        ExtandDic.Add("ExAuxAcc" + index.ToString(), temp);
                        index += 1;
                    }
                    // Only unapplied visible candidates reach this call, each adding one choice to
                    // dropDownSource.
                    InitDropDownData(dr);//初始化下拉列表源
                }
            }
            // Emits rows in slot order ExAuxAcc1 to ExAuxAccN, where N is the dictionary size,
            // copying each into a fresh dt row. Applied rows belong to the source table, and a
            // DataRow can't be added to another table directly.
            for (int t = 1; t <= ExtandDic.Count; t++)
            {
                DataRow newRow = ExtandDic["ExAuxAcc" + t.ToString()] as DataRow;
                DataRow TempRow = dt.NewRow();
                TempRow["Title"] = newRow["Title"];
                TempRow["isApply"] = newRow["isApply"];
                TempRow["aatype"] = newRow["aatype"];
                TempRow["id"] = newRow["id"];
                TempRow["Visible"] = newRow["Visible"];
                TempRow["name"] = newRow["name"];
                TempRow["dtoName"] = newRow["dtoName"];
                TempRow["dtoID"] = newRow["dtoID"];
                TempRow["description"] = newRow["description"];
                TempRow["recordtitle"] = newRow["recordtitle"];
                dt.Rows.Add(TempRow);
            }
        }
        /// <summary>
        /// Filled by ExtandAuxiliaryAccounting during FindPage and sent to the client by
        /// LoadDataAction; nothing shown clears it between calls.
        /// </summary>
        DataTable dropDownSource = new DataTable();

        private void InitDropDownData(DataRow dr)
        {
            //等同于所要关系的科目的下拉列表
            DataRow drDropDown = dropDownSource.NewRow();
            drDropDown["ID"] = dr["dtoID"];
            drDropDown["Code"] = dr["dtoName"];
            drDropDown["Name"] = dr["description"];
            drDropDown["aatype"] = dr["aatype"];
            dropDownSource.Rows.Add(drDropDown);
        }

        /// <summary>
        /// Holds the mutex for the base-info coding function while it checks '@'-separated account
        /// names such as ExAuxAcc1@ExAuxAcc2. Returns the Voucher8185 message at the first used
        /// account, or the MutexException message if one is thrown, or an empty string when no name
        /// is used. Every return path calls LogoutFunction first.
        /// </summary>
        [AjaxMethod]
        public string GetMutexError(string accNameList)
        {

            IMutex service = Ufida.T.EAP.Aop.ServiceFactory.getService<IMutex>();
            try
            {
                service.RegisterFunction("SM/BaseInfo/DocCode/BaseInfoCoding.aspx", "SYS0803");

                if (!string.IsNullOrEmpty(accNameList))
                {
                    string[] namelist = accNameList.Split('@');
                    for (int i = 0; i < namelist.Length; i++)
                    {
                        // Empty segments from doubled or trailing '@' are skipped.
                        if (!string.IsNullOrEmpty(namelist[i]) && IsAuxiliaryAccountUsed(namelist[i]))
                        {
                            service.LogoutFunction("SM/BaseInfo/DocCode/BaseInfoCoding.aspx", "SYS0803");
                            return ResourceHelper.GetResourceValue("Voucher", "Voucher8185");
                        }
                    }
                }
            }
            catch (MutexException ex)
            {
                service.LogoutFunction("SM/BaseInfo/DocCode/BaseInfoCoding.aspx", "SYS0803");
                return ex.MutexMessage;
            }
            service.LogoutFunction("SM/BaseInfo/DocCode/BaseInfoCoding.aspx", "SYS0803");

            return string.Empty;
        }

        /// <summary>
        /// 是否被使用
        /// </summary>
        /// <param name="auxaccName"></param>
        /// <returns></returns>
        [AjaxMethod]
        public bool IsAuxiliaryAccountUsed(string auxaccName) {
            // Names containing exauxacc in any case are first checked against the dictionary usage
            // store, and a hit returns true at once.
            if (auxaccName.ToLower().Contains("exauxacc")) {
                if (AAcc.IsAuxiliaryAccountingDictUsed(auxaccName))
                    return true;
            }
            // Each loaded service whose key starts with the IAuxiliaryAccontingBusinessService_
            // prefix is then asked. The text after the first underscore is the service name to
            // resolve, so a key ending in _X resolves X. The first service reporting use stops the
            // loop, and with no matching service the result is false.
            var serviceMap = ServicesLoader.getNormalServices();
            bool IsUsed = false;
            foreach(var service in serviceMap.Keys)
            {
                var service_name = service.ToString();
                   if (service_name.IndexOf("Ufida.T.SM.AuxAccounting.Interface.IAuxiliaryAccontingBusinessService_") == 0)
                   {
                       service_name = service_name.Substring(service_name.IndexOf("_") + 1);
                       IAuxiliaryAccontingBusinessService auxiService = (IAuxiliaryAccontingBusinessService)ServiceFactory.getService(service_name);
                       IsUsed = auxiService.IsAuxiliaryAccountUsed(auxaccName);
                    if (IsUsed) {
                        break;
                    }
                }
            }
            return IsUsed;
        }

        /// <summary>
        /// True only when the StdAccount function is enabled; FindPage then leaves out the extended
        /// rows.
        /// </summary>
        private bool IsEnableStdAccountFunctionOnly() {
            var service = Ufida.T.EAP.Aop.ServiceFactory.getService<IFunctionEnable>();
            if (!service.IsEnable("StdAccount")) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 加载公用扩展数据
        /// </summary>
        /// <param name="data"></param>
        [AjaxAction]
        public void LoadDataAction(AjaxActionContext data)
        {
            // FindPage fills dropDownSource as a side effect, so it must run before that table is
            // put in the response.
            UFTable dataSource = this.FindPage(string.Empty, string.Empty);
            data.ResponseData.Data = dataSource;
            data.ResponseData.Infomation["DropDownSource"] = dropDownSource;
            IsKeepExecuting = false;
        }


        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="data"></param>
        [AjaxAction]
        public void SaveAction(AjaxActionContext data)
        {
            // saveData holds the grid rows in display order. A missing or empty table skips
            // saving, the cache reset and the summary update, but VoucherHelper is still
            // refreshed.
            DataTable dt = (DataTable)data.RequestData["saveData"];
            List<AuxiliaryAccountingDTO> dtos = new List<AuxiliaryAccountingDTO>();
            if (dt != null && dt.Rows.Count > 0)
            {
                try
                {
                    for (var i = 0; i < dt.Rows.Count; i++)
                    {
                        var dto = new AuxiliaryAccountingDTO();
                        AuxiliaryAccountingDTO old = new AuxiliaryAccountingDTO();
                        DataRow dr = dt.Rows[i];
                        var isApply = Convert.ToBoolean(dr["isapply"].ToString());
                        dto.IsApply = isApply;
                        dto.ID = dr["id"].ToString();
                        // FindDTO reloads all accounts for each row, so old is the stored state,
                        // or null for an ID that isn't stored.
                        old = this.FindDTO(dto.ID);
                        // Order is the 1-based row position; for example, the third row gets 3.
                        dto.IndexOrder = i + 1;
                        // An account already in use is saved back exactly as stored, dropping
                        // every edit to its row, including IsApply and order.
                        if (this.IsAuxiliaryAccountUsed(dr["name"].ToString()))
                        {
                            dto = old;
                        }
                        else
                        {
                            // A stored account keeps its type; only an unknown ID takes aaType
                            // from the row.
                            dto.AAType = old == null ? Convert.ToInt32(dr["aaType"]) : old.AAType;
                            // Applied rows save all their edited fields as Modified. Unapplied
                            // rows fall back to their description as title, clear RecordTitle and
                            // Name, and are marked UnModified.
                            if (isApply)
                            {
                                dto.Title = dr["title"].ToString();
                                dto.RecordTitle = dr["recordtitle"].ToString();
                                dto.Name = dr["name"].ToString();
                                dto.DTOID = dr["dtoID"].ToString();
                                dto.DTOName = dr["dtoName"].ToString();
                                dto.Description = dr["description"].ToString();
                                dto.Status = Domains.DTOStatus.Modified;
                            }
                            else
                            {
                                dto.Title = dr["description"].ToString();
                                dto.RecordTitle = string.Empty;
                                dto.Name = string.Empty;

                                dto.DTOID = dr["dtoID"].ToString();
                                dto.DTOName = dr["dtoName"].ToString();
                                dto.Description = dr["description"].ToString();

                                dto.Status = Domains.DTOStatus.UnModified;
                            }
                        }
                        dtos.Add(dto);
                    }
                }
                catch (Exception ex)
                {
                    // Logged then rethrown, so nothing is saved when any row fails to convert.
                    log.Error(ex.Message);
                    throw;
                }

                AAcc.SaveAuxiliaryAccounts(dtos);
                // The metadata cache for the user's data source is reset only after
                // SaveAuxiliaryAccounts returns.
                var tempservice = ServiceFactory.getService<IUserDefineArticleDictService>();
                tempservice.ResetMetaDataCache(this.UserInfo.DataSource);
                // The summary update runs only if this service resolves and HasImplementation
                // doesn't throw; any failure is logged and treated as no service.
                IAuxiliaryAccontingBusinessStartusingService service;
                try
                {
                    //判断如果存在账务处理功能，则进行账务数据相关处理
                    service = Ufida.T.EAP.Aop.ServiceFactory.getService<IAuxiliaryAccontingBusinessStartusingService>();
                    service.HasImplementation();
                }
                catch (Exception ex)
                {
                    log.Error(ex.Message);
                    service = null;
                }
                if (service != null)
                {
                    // Passes a fresh read of the accounts, so the summary set sees what
                    // SaveAuxiliaryAccounts just stored.
                    service.UpdateSummarySet(AAcc.GetAuxiliaryAccounts());
                }
            }
            IsKeepExecuting = false;
            Ufida.T.EAP.WebController.VoucherHelper.Refresh();
        }
        #region Custom Controller Action
        /// <summary>
        /// Builds a new service on each call and returns null when the result isn't a
        /// List&lt;AuxiliaryAccountingDTO&gt;.
        /// </summary>
        private static List<AuxiliaryAccountingDTO> GetAcc()
        {
            IAuxiliaryAcconting acc = ServiceFactory.getService<IAuxiliaryAcconting>();
            return acc.GetAuxiliaryAccounts() as List<AuxiliaryAccountingDTO >;
        }

        /// <summary>
        /// Matches IDs by their string form, ignoring case, over a fresh account list; returns the
        /// first hit or null.
        /// </summary>
        private AuxiliaryAccountingDTO FindDTO(object ID)
        {
            foreach (var dto in GetAcc())
            {
                if (string.Compare(dto.ID.ToString(), ID.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return dto;
                }
            }
            return null;
        }
        #endregion

        #region List Controller Base Methods
        /// <summary>
        /// Ignores both arguments. Fixed rows (AAType '0') come first. Then, unless StdAccount is
        /// enabled, the extended rows follow, with applied ones sorted first. Visible is renamed
        /// isEnable for the client.
        /// </summary>
        public override UFTable FindPage(string selectedFields, string whereOql)
        {
            DataTable temp = AAcc.GetAuxiliaryAccountTable();
            // Clone copies only the schema, so dt starts empty with the same columns.
            DataTable dt = temp.Clone();
            if (temp != null && temp.Rows.Count > 0)
            {
                FrozenAuxiliaryAccounting(dt, temp.Select(" AAType='0'"));
                //开启标准科目的时候，不显示扩展科目。
                if (!IsEnableStdAccountFunctionOnly())
                {
                    ExtandAuxiliaryAccounting(dt, temp.Select(" AAType<>'0'", " isapply desc"));
                } 
            }
            dt.Columns["Visible"].ColumnName = "isEnable";
            return new UFTable { DataTable = dt };
        }
        #endregion
        /// <summary>
        /// No entity service; reads and writes go through IAuxiliaryAcconting instead.
        /// </summary>
        override public IEntityService<Domains.DTO> EntityService
        {
            get { return null; }
        }

        override protected void SetState()
        {

        }
    }
}
