/*
 * Builds the metadata for a card that edits one reconciliation scheme, and supplies the scheme
 * object the card edits. createChildModels puts one tab on the card with four titled list panels.
 * Each panel's field descriptors come from a getPanelN method, and every descriptor carries a
 * control type, a grid row and column, and an option table. Option tables come from three kinds of
 * source: one-row tables of empty strings, fixed lists built in code, and queries against voucher
 * metadata or enum tables. The remaining overrides load an existing scheme, seed a new one from
 * the current user, and switch the card to read-only once an auditor is set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Collections;
using Ufida.T.IR.Interface;
using Ufida.T.IR.DTO;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.DataStruct.TreeParameter;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.OQL;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.DataStruct.Interface;
using Ufida.T.IR.BE;
using Ufida.T.IR.BP;
using Ufida.T.BAP.BusinessApplication;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.BAP.Base;

namespace Ufida.T.IR.Service
{
    using DTO = Ufida.T.EAP.Domains.DTO;
	/// <summary>
	/// Card model for the reconciliation scheme. It only overrides base-class hooks and adds
	/// private builders, and it has one field of its own, dbSession.
	/// </summary>
	public class CardModel1 : CardModelBase
    {

        /// <summary>
        /// A new PlanVoHandler is created on every call, so no handler state carries over between
        /// calls.
        /// </summary>
        protected override object getVoHandler()
        {
            return new PlanVoHandler();
        }

        // 卡片编辑
        protected override void createChildModels(TreeCardRequestContext ctx)
        {  
            //tab
            TabInfo tabInfo = new TabInfo();
            // All four panels below are attached to this one TabInfo, so they appear on a single
            // tab at showIndex 0.
            tabInfo.name = "tab11";
            tabInfo.showIndex = 0;
         
            //panel
            ModelInfo panel1Info = new ModelInfo();
            // Panels use showIndex 1 to 4 in the order they are added, and all of them are list
            // panels with visible titles.
            panel1Info.modelKey = "panel1";
            panel1Info.showIndex = 1;
            panel1Info.showTitle = true;
            panel1Info.modelTypeName = "listPanel";
            panel1Info.title = "方案信息";
            // getPanel1 runs here, while the card is being built. It builds its option tables in
            // memory and does not query the database.
            addPanel(tabInfo, panel1Info, getPanel1(ctx));

            //panel
            ModelInfo panel2Info = new ModelInfo();
            panel2Info.modelKey = "panel2";
            panel2Info.showIndex = 2;
            panel2Info.showTitle = true;
            panel2Info.modelTypeName = "listPanel";
            panel2Info.title = "智能对账规则设置";
            // getPanel2 queries the database for the voucher list and the voucher field list, and
            // calls the enum service for the dimension list. Its cost is paid each time child
            // models are created.
            addPanel(tabInfo, panel2Info, getPanel2(ctx));

            //panel
            ModelInfo panel3Info = new ModelInfo();
            panel3Info.modelKey = "panel3";
            panel3Info.showIndex = 3;
            panel3Info.showTitle = true;
            panel3Info.modelTypeName = "listPanel";
            panel3Info.title = "智能生单规则设置";
            // getPanel3 repeats the getdzdj query, then queries the target vouchers and their
            // fields and reads one enum. The source-voucher list is therefore the same set offered
            // as the reconciliation voucher in panel 2.
            addPanel(tabInfo, panel3Info, getPanel3(ctx));

            //panel
            ModelInfo panel4Info = new ModelInfo();
            panel4Info.modelKey = "panel4";
            panel4Info.showIndex = 4;
            panel4Info.showTitle = true;
            panel4Info.modelTypeName = "listPanel";
            panel4Info.title = "附加生单规则设置";
            // getPanel4 runs two direct queries (bill types and ledger vouchers). Its RefComboBox
            // fields carry lookup settings instead of a bound table.
            addPanel(tabInfo, panel4Info, getPanel4(ctx));
        }

       //获取方案基本信息界面元数据table
        private IList<CpmRefTable> getPanel1(TreeCardRequestContext ctx)
        {
            // Descriptors are returned in the order they are added. Placement comes from row and
            // col: row 0 holds Code, Name and Memo at columns 0, 1 and 2, and row 1 holds Maker,
            // CreatedTime and Auditor.
            IList<CpmRefTable> pCols = new List<CpmRefTable>();
            //编码
            CpmRefTable col12 = new CpmRefTable();
            col12.code = "Code";
            col12.name = "方案编码";
            col12.controlType = "TextBox";
            col12.showIndex = 0;
            col12.row = 0;
            col12.col = 0;
            col12.width = 220;
            col12.maxLength = 60;
            col12.keyColumn = "code";
            col12.nameColumn = "name";
            col12.allowNull = false;
            // This assignment replaces the 60 set above, so the effective maxLength of the scheme
            // code is 128.
            col12.maxLength = 128;
            // getfabm returns a table with code and name columns and a single row of empty
            // strings. That row is what gets bound to this text box.
            DataTable dt = getfabm(ctx);
            bindDataTable(col12, dt);
            pCols.Add(col12);

            //名称
            CpmRefTable col10 = new CpmRefTable();
            col10.code = "Name";
            col10.name = "方案名称";
            col10.controlType = "TextBox";
            col10.showIndex = 1;
            col10.row = 0;
            col10.col = 1;
            col10.width = 220;
            col10.allowNull = false;
            col10.maxLength = 300;
            col10.keyColumn = "code";
            col10.nameColumn = "name";
            DataTable dt1 = getfamc(ctx);
            bindDataTable(col10, dt1);
            pCols.Add(col10);

            //创建人
            CpmRefTable col17 = new CpmRefTable();
            col17.code = "Maker";
            col17.name = "创建人";
            // The control type string "lable" is used exactly as written for every display-only
            // field in this file (Maker, CreatedTime, Auditor, AuditDate, IsStop and the panel 6
            // fields).
            col17.controlType = "lable";
            col17.showIndex = 2;
            col17.row = 1;
            col17.col = 0;
            col17.width = 220;
            col17.maxLength = 60;
            col17.keyColumn = "code";
            col17.nameColumn = "name";
            DataTable dt17 = getcjr(ctx);
            bindDataTable(col17, dt17);
            pCols.Add(col17);

            //创建时间
            CpmRefTable col18 = new CpmRefTable();
            col18.code = "CreatedTime";
            col18.name = "创建日期";
            col18.controlType = "lable";
            // CreatedTime and AuditDate both combine valueType "DateTime" with valueFormater "ll".
            // These are the only descriptors in panel 1 that set a value type.
            col18.valueType = "DateTime";
            col18.showIndex = 3;
            col18.row = 1;
            col18.col = 1;
            col18.width = 220;
            col18.maxLength = 60;
            col18.keyColumn = "code";
            col18.nameColumn = "name";
            col18.valueFormater = "ll";
            DataTable dt18 = getcjsj(ctx);
            bindDataTable(col18, dt18);
            pCols.Add(col18);

            //审核人
            CpmRefTable col19 = new CpmRefTable();
            col19.code = "Auditor";
            col19.name = "审核人";
            col19.controlType = "lable";
            col19.showIndex = 4;
            col19.row = 1;
            col19.col = 2;
            col19.width = 220;
            col19.maxLength = 60;
            col19.keyColumn = "code";
            col19.nameColumn = "name";
            DataTable dt19 = getshr(ctx);
            bindDataTable(col19, dt19);
            pCols.Add(col19);

            //审核日期
            CpmRefTable col101 = new CpmRefTable();
            col101.code = "AuditDate";
            col101.name = "审核日期";
            col101.controlType = "lable";
            col101.valueType = "DateTime";
            // AuditDate and IsStop share row 2 at columns 0 and 1, and both use showIndex 7.
            col101.showIndex = 7;
            col101.row = 2;
            col101.col = 0;
            col101.width = 220;
            col101.maxLength = 60;
            col101.keyColumn = "code";
            col101.nameColumn = "name";
            col101.valueFormater = "ll";
            DataTable dt101 = getshsj(ctx);
            bindDataTable(col101, dt101);
            pCols.Add(col101);

            //备注
            CpmRefTable col16 = new CpmRefTable();
            col16.code = "Memo";
            col16.name = "方案说明";
            col16.controlType = "TextBox";
            col16.showIndex = 6;
            col16.row = 0;
            col16.col = 2;
            col16.width = 220;
            col16.maxLength = 500;
            col16.keyColumn = "code";
            col16.nameColumn = "name";
            DataTable dtl2 = getbz(ctx);
            bindDataTable(col16, dtl2);
            pCols.Add(col16);

            //停用
            CpmRefTable col20 = new CpmRefTable();
            col20.code = "IsStop";
            col20.name = "停用";
            col20.controlType = "lable";
            col20.showIndex = 7;
            col20.row = 2;
            col20.col = 1;
            col20.width = 220;
            col20.maxLength = 60;
            col20.keyColumn = "code";
            col20.nameColumn = "name";
            DataTable dt20 = getcjr(ctx);
            bindDataTable(col20, dt20);
            pCols.Add(col20);
       
            return pCols;
           
        }


        //获取对账规则设置界面元数据table
        private IList<CpmRefTable> getPanel2(TreeCardRequestContext ctx)
        {
              // The reconciliation-rule panel: two voucher pickers and a dimension picker on row
              // 0, and the field/rule editor alone on row 1.
              IList<CpmRefTable> pCols = new List<CpmRefTable>();
            //对账单据
            CpmRefTable col3 = new CpmRefTable();
            col3.code = "DZVoucher";
            col3.name = "对账单据";
            col3.controlType = "ComboBox";
            col3.showIndex = 0;
            col3.row = 0;
            col3.col = 0;
            col3.width = 220;
            col3.maxLength = 60;
            col3.keyColumn = "code";
            col3.nameColumn = "name";
            // This flag combination, used by both voucher pickers, offers an "all" entry, no empty
            // entry, and requires a value.
            col3.hasAll = true;
            col3.hasEmpty = false;
            col3.allowNull = false;
            // Rows carry Voucher.Name as code and Voucher.Title as name, so the value the ComboBox
            // stores is the voucher's internal name.
            DataTable dt3 = getdzdj(ctx);
            bindDataTable(col3, dt3);
            pCols.Add(col3);

            //系统单据
            CpmRefTable col4 = new CpmRefTable();
            col4.code = "TCVoucher";
            col4.name = "系统单据";
            col4.controlType = "ComboBox";
            col4.showIndex = 1;
            col4.row = 0;
            col4.col = 1;
            col4.width = 220;
            col4.maxLength = 60;
            col4.keyColumn = "code";
            col4.nameColumn = "name";
            col4.hasAll = true;
            col4.hasEmpty = false;
            col4.allowNull = false;
            // getxtdj lists vouchers registered in IR_Reconciliation_DefaultDetail that are not
            // development-configured menus, excluding BankAccountStatement. Its rows also use code
            // and name.
            DataTable dt4 = getxtdj(ctx);
            bindDataTable(col4, dt4);
            pCols.Add(col4);
         
            //对账维度
            CpmRefTable col32 = new CpmRefTable();
            col32.code = "ReconciliationDimension";
            col32.name = "对账维度";
            col32.controlType = "ComboBox";
            col32.showIndex = 2;
            col32.row = 0;
            col32.col = 2;
            col32.width = 220;
            col32.maxLength = 60;
            // keyColumn is "id" rather than "code" because getEnumItem builds its table with id
            // and name columns. The key column has to match the column names of the bound table.
            col32.keyColumn = "id";
            col32.nameColumn = "name";
            col32.hasAll = true;
            col32.hasEmpty = false;
            // Unlike the two voucher pickers, the dimension may be left empty. New schemes get a
            // default dimension in getDTOInstance.
            col32.allowNull = true;
            // Options come from the enum service and are sorted by id before binding.
            DataTable dt32 = getEnumItem("ReconciliationDimension");
            bindDataTable(col32, dt32);
            pCols.Add(col32);

            //单据字段
            CpmRefTable col7 = new CpmRefTable();
            col7.code = "FromVoucherDetails";
            col7.name = "对账单据字段与规则";
            // The custom DzRuleSet control receives the whole field list from getdzdjzd. Each row
            // carries VoucherCode, code, name, fieldType and voucherDetailName, so the one table
            // holds fields for every voucher.
            col7.controlType = "DzRuleSet";
            col7.showIndex = 3;
            col7.row = 1;
            col7.col = 0;
            col7.width = 220;
            col7.maxLength = 60;
            col7.keyColumn = "code";
            col7.nameColumn = "name";
            col7.hasAll = true;
            col7.hasEmpty = false;
            col7.allowNull = true;
            DataTable dt7 = getdzdjzd(ctx);
            bindDataTable(col7, dt7);
            pCols.Add(col7);
      
            return pCols;
        }


        //获取生单条件设置界面元数据table
        private IList<CpmRefTable> getPanel3(TreeCardRequestContext ctx)
        {
             IList<CpmRefTable> pCols = new List<CpmRefTable>();
            ////生单条件
            CpmRefTable cols4 = new CpmRefTable();
            // The build condition sits alone on row 0 with showIndex 7. Its options come from the
            // SuccessCreateFlag enum and a value is required.
            cols4.code = "SuccessCreateFlag";
            cols4.name = "生单条件";
            cols4.controlType = "ComboBox";
            cols4.showIndex = 7;
            cols4.row = 0;
            cols4.col = 0;
            cols4.width = 220;
            cols4.maxLength = 60;
            cols4.keyColumn = "id";
            cols4.nameColumn = "name";
            cols4.allowNull = false;
            DataTable dtcols4 = getEnumItem("SuccessCreateFlag");
            bindDataTable(cols4, dtcols4);
            pCols.Add(cols4);

            ////来源单据
            CpmRefTable col3 = new CpmRefTable();
            col3.code = "FromVoucher";
            col3.name = "来源单据";
            col3.controlType = "ComboBox";
            col3.showIndex = 1;
            col3.row = 1;
            col3.col = 0;
            col3.width = 220;
            col3.maxLength = 60;
            col3.keyColumn = "code";
            col3.nameColumn = "name";
            col3.hasAll = true;
            col3.hasEmpty = false;
            // The source voucher may be left empty, unlike the target voucher below, which sets
            // allowNull to false.
            col3.allowNull = true;
            DataTable dt3 = getdzdj(ctx);
            bindDataTable(col3, dt3);
            pCols.Add(col3);

            ////目标单据
            CpmRefTable col5 = new CpmRefTable();
            col5.code = "ToVoucher";
            col5.name = "目标单据";
            col5.controlType = "ComboBox";
            col5.showIndex = 2;
            col5.row = 1;
            col5.col = 1;
            col5.width = 220;
            col5.maxLength = 60;
            col5.keyColumn = "code";
            col5.nameColumn = "name";
            col5.hasAll = true;
            col5.hasEmpty = false;
            col5.allowNull = false;
            // Targets are limited to the three voucher names listed in getmbdj, the same three
            // that getmbdjzd lists fields for.
            DataTable dt5 = getmbdj(ctx);
            bindDataTable(col5, dt5);
            pCols.Add(col5);

            CpmRefTable col = new CpmRefTable();
            col.code = "ToVoucherDetails";
            col.name = "目标单据字段与规则";
            // The SdRuleSet editor is fed by getmbdjzd, whose field codes use the same
            // "detail.field" form as the panel 2 rule editor.
            col.controlType = "SdRuleSet";
            col.showIndex = 4;
            col.row = 2;
            col.col = 1;
            col.width = 220;
            col.maxLength = 60;
            col.keyColumn = "code";
            col.nameColumn = "name";
            col.hasAll = true;
            col.hasEmpty = false;
            col.allowNull = true;
            DataTable dt = getmbdjzd(ctx);
            bindDataTable(col, dt);
            pCols.Add(col);
            return pCols;
        }

        //获取附加生单规则设置界面元数据table
        private IList<CpmRefTable> getPanel4(TreeCardRequestContext ctx)
        {
             IList<CpmRefTable> pCols = new List<CpmRefTable>();
            //费用档案
            CpmRefTable cols10 = new CpmRefTable();
            // This descriptor is never passed to bindDataTable. Instead, dtoName, refDataSource,
            // tableName and refShowField describe a reference lookup, and both dropDownWhere and
            // refWhere keep only rows with disabled = '0'.
            cols10.code = "ExpenseItem";
            cols10.name = "费用档案";
            cols10.controlType = "RefComboBox";
            cols10.refComboBoxType = "RefComboBox";
            cols10.showIndex = 0;
            cols10.row = 0;
            cols10.col = 0;
            cols10.width = 220;
            cols10.maxLength = 500;
            cols10.keyColumn = "ID";
            // isMultiSelect is true here, and the value can hold up to 500 characters (maxLength
            // 500).
            cols10.isMultiSelect = true;//允许多选
            cols10.nameColumn = "name";
            cols10.dtoName = "ExpenseItemDTO";
            cols10.refDataSource = "RefExpenseItemDTO";
            cols10.tableName = "AA_ExpenseItem";
            cols10.dropDownStyle = "DropDownGrid";
            cols10.refShowField = "Name";
            cols10.dropDownWhere = " disabled = '0'";
            cols10.refWhere = @"  ExpenseItemDTO.disabled = '0'";
            cols10.allowNull = true;
            pCols.Add(cols10);

            //票据类型
            CpmRefTable cols19 = new CpmRefTable();
            cols19.code = "BillType";
            cols19.name = "票据类型";
            cols19.controlType = "ComboBox";
            cols19.showIndex = 1;
            cols19.row = 0;
            cols19.col = 1;
            cols19.width = 220;
            cols19.keyColumn = "id";
            cols19.nameColumn = "name";
            cols19.allowNull = true;
            // Bill types come from a direct enum-table query, in the table's position order. The
            // key is the enum item id, matching keyColumn "id".
            DataTable dt19 = getpjlx(ctx);
            bindDataTable(cols19, dt19);
            pCols.Add(cols19);


            //税率
            CpmRefTable col14 = new CpmRefTable();
            col14.code = "TaxRate";
            col14.name = "税率";
            col14.controlType = "TextBox";
            // Setting valueType to "Double" marks the tax rate as numeric input. It is bound to
            // the same one-empty-row table used for the scheme code.
            col14.valueType = "Double";
            col14.showIndex = 2;
            col14.row = 0;
            col14.col = 2;
            col14.width = 220;
            col14.maxLength = 60;
            col14.keyColumn = "code";
            col14.nameColumn = "name";
            col14.allowNull = true;
            col14.maxLength = 128;
            DataTable dt14 = getfabm(ctx);
            bindDataTable(col14, dt14);
            pCols.Add(col14);

            //结算方式预置
            CpmRefTable cols11 = new CpmRefTable();
            // The settlement-style and bank-account descriptors follow the same reference-lookup
            // pattern as ExpenseItem, each with its own DTO, data source, table and disabled = '0'
            // filter.
            cols11.code = "SettleStyle";
            cols11.name = "结算方式预置";
            cols11.controlType = "RefComboBox";
            cols11.refComboBoxType = "RefComboBox";
            cols11.showIndex = 3;
            cols11.row = 1;
            cols11.col = 0;
            cols11.width = 220;
            cols11.maxLength = 500;
            cols11.keyColumn = "ID";
            cols11.isMultiSelect = true;//允许多选
            cols11.nameColumn = "name";
            cols11.dtoName = "SettleStyleDTO";
            cols11.refDataSource = "RefSettleStyleDTO";
            cols11.tableName = "AA_SettleStyle";
            cols11.dropDownStyle = "DropDownGrid";
            cols11.refShowField = "Name";
            cols11.dropDownWhere = " disabled = '0'";
            cols11.refWhere = @"  SettleStyleDTO.disabled = '0'";
            cols11.allowNull = true;

            pCols.Add(cols11);

            //结算账号
            CpmRefTable cols18 = new CpmRefTable();
            cols18.code = "BankAccount";
            cols18.name = "结算账号";
            cols18.controlType = "RefComboBox";
            cols18.refComboBoxType = "RefComboBox";
            cols18.showIndex = 4;
            cols18.row = 1;
            cols18.col = 1;
            cols18.width = 220;
            cols18.maxLength = 500;
            cols18.keyColumn = "ID";
            cols18.isMultiSelect = true;//允许多选
            cols18.nameColumn = "name";
            cols18.dtoName = "BankAccountDTO";
            cols18.refDataSource = "RefBankAccountDTO";
            cols18.tableName = "AA_BankAccount";
            cols18.dropDownStyle = "DropDownGrid";
            cols18.refShowField = "Name";
            cols18.dropDownWhere = " disabled = '0'";
            cols18.refWhere = @"  BankAccountDTO.disabled = '0'";
            cols18.allowNull = true;
            pCols.Add(cols18);

            //核销维度设置
            CpmRefTable cols7 = new CpmRefTable();
            cols7.code = "BusiType";
            cols7.name = "核销维度设置";
            // The radio group is 520 wide, unlike the 220 used by most fields, and spans row 2.
            // Its six fixed choices come from getSKhxwdszTable with id and name columns.
            cols7.controlType = "itemRadioGroup";
            cols7.showIndex = 5;
            cols7.row = 2;
            cols7.col = 0;
            cols7.width = 520;
            cols7.maxLength = 500;
            cols7.keyColumn = "id";
            cols7.nameColumn = "name";
            cols7.allowNull = true;
            DataTable dt7 = getSKhxwdszTable();
            bindDataTable(cols7, dt7);
            pCols.Add(cols7);

            ////立账单据
            CpmRefTable col5 = new CpmRefTable();
            // Although its type is RefComboBox, this field sets no reference-lookup properties.
            // Its options come from bindDataTable with the account-information rows returned by
            // getlzdj.
            col5.code = "Lzdj";
            col5.name = "立账单据";
            col5.controlType = "RefComboBox";
            col5.showIndex = 5;
            col5.row = 3;
            col5.col = 0;
            col5.width = 120;
            col5.maxLength = 200;
            col5.keyColumn = "code";
            col5.nameColumn = "name";
            // rowDispControl is false only on this descriptor, and its width is narrower (120).
            col5.rowDispControl = false;
            DataTable cols8s = getlzdj();
            bindDataTable(col5, cols8s);
            pCols.Add(col5);

            //占位图
            CpmRefTable col10 = new CpmRefTable();
            col10.code = "zwt";
            col10.name = "占位图";
            // The "placehold" control fills row 4 below the ledger voucher. It is bound to a
            // one-empty-row table like the other placeholder-backed fields.
            col10.controlType = "placehold";
            col10.showIndex = 7;
            col10.row = 4;
            col10.col = 0;
            col10.width = 220;
            col10.maxLength = 60;
            col10.keyColumn = "id";
            col10.nameColumn = "name";
            col10.allowNull = true;
            col10.maxLength = 128;
            DataTable dt10 = getcjr(ctx);
            bindDataTable(col10, dt10);
            pCols.Add(col10);

            return pCols;
        }
        /// <summary>
        /// Schedule fields: auto-run from BoolEnum, cycle type from CycleType, day of cycle 1–31
        /// and hour 0:00–23:00, all ComboBoxes that key on "id".
        /// </summary>
        private IList<CpmRefTable> getPanel5(TreeCardRequestContext ctx)
        {
             IList<CpmRefTable> pCols = new List<CpmRefTable>();
            //自动执行
            CpmRefTable col14 = new CpmRefTable();
            col14.code = "IsAutoRun";
            col14.name = "自动执行";
            col14.controlType = "ComboBox";
            col14.showIndex = 1;
            col14.row = 0;
            col14.col = 0;
            col14.width = 220;
            col14.keyColumn = "id";
            col14.nameColumn = "name";
            col14.hasAll = true;
            col14.hasEmpty = false;
            col14.allowNull = false;

            DataTable dt14 = getEnumItem("BoolEnum");
            bindDataTable(col14, dt14);
            pCols.Add(col14);

            //周期类型
            CpmRefTable col10 = new CpmRefTable();
            col10.code = "CycleTypeId";
            col10.name = "周期类型";
            col10.controlType = "ComboBox";
            col10.showIndex = 2;
            col10.row = 0;
            col10.col = 1;
            col10.width = 220;
            col10.keyColumn = "id";
            col10.nameColumn = "name";
            col10.hasAll = true;
            col10.hasEmpty = false;
            col10.allowNull = true;

            DataTable dt10 = getEnumItem("CycleType");
            bindDataTable(col10, dt10);
            pCols.Add(col10);


            //执行周期
            CpmRefTable col11 = new CpmRefTable();
            col11.code = "CycleDay";
            col11.name = "执行周期";
            col11.controlType = "ComboBox";
            col11.showIndex = 3;
            col11.row = 0;
            col11.col = 2;
            col11.keyColumn = "id";
            col11.nameColumn = "name";
            col11.width = 220;
            col11.hasAll = true;
            col11.hasEmpty = false;

            // getftzq produces 31 rows whose id and name are both the day number as a string.
            DataTable dt11 = getftzq(ctx);
            bindDataTable(col11, dt11);
            pCols.Add(col11);

            //执行时点
            CpmRefTable col12 = new CpmRefTable();
            col12.code = "CycleTime";
            col12.name = "执行时点";
            col12.controlType = "ComboBox";
            col12.showIndex = 4;
            col12.row = 1;
            col12.col = 0;
            col12.keyColumn = "id";
            col12.nameColumn = "name";
            col12.width = 220;
            col12.hasAll = true;
            col12.hasEmpty = false;
            col12.allowNull = true;

            // getftsd produces 24 hourly entries. The id is the display text itself, so the stored
            // value looks like "9:00", not a number.
            DataTable dt12 = getftsd(ctx);
            bindDataTable(col12, dt12);
            pCols.Add(col12);
        
            return pCols;
        }

        /// <summary>
        /// Run-status labels (last run time, result, failure reason, runner). Each is bound to its
        /// own one-empty-row table.
        /// </summary>
        private IList<CpmRefTable> getPanel6(TreeCardRequestContext ctx)
        {
             IList<CpmRefTable> pCols = new List<CpmRefTable>();
            //最后执行时间
            CpmRefTable cols = new CpmRefTable();
            cols.code = "RunningTime";
            cols.name = "最后执行时间";
            cols.controlType = "lable";
            cols.showIndex = 1;
            cols.row = 0;
            cols.col = 0;
            cols.width = 220;
            cols.maxLength = 60;
            cols.keyColumn = "code";
            cols.nameColumn = "name";
            DataTable colss = getzhzxsj(ctx);
            bindDataTable(cols, colss);
            pCols.Add(cols);


            //执行结果
            CpmRefTable cols1 = new CpmRefTable();
            cols1.code = "RunningResult";
            cols1.name = "执行结果";
            cols1.controlType = "lable";
            cols1.showIndex = 2;
            cols1.row = 0;
            cols1.col = 1;
            cols1.width = 220;
            cols1.maxLength = 60;
            cols1.keyColumn = "code";
            cols1.nameColumn = "name";
            DataTable cols1s = getzxjg(ctx);
            bindDataTable(cols1, cols1s);
            pCols.Add(cols1);

            //失败原因
            CpmRefTable cols16 = new CpmRefTable();
            cols16.code = "FailureReason";
            cols16.name = "失败原因";
            cols16.controlType = "lable";
            cols16.showIndex = 3;
            cols16.row = 1;
            cols16.col = 0;
            cols16.width = 220;
            // The failure reason allows 10000 characters, far more than the 60 to 100 allowed by
            // the other labels.
            cols16.maxLength = 10000;
            cols16.keyColumn = "code";
            cols16.nameColumn = "name";
            DataTable cols16s = getsbyy(ctx);
            bindDataTable(cols16, cols16s);
            pCols.Add(cols16);

            //执行人
            CpmRefTable cols17 = new CpmRefTable();
            cols17.code = "Runner";
            cols17.name = "执行人";
            cols17.controlType = "lable";
            cols17.showIndex = 4;
            cols17.row = 1;
            cols17.col = 1;
            cols17.width = 220;
            cols17.maxLength = 100;
            cols17.keyColumn = "code";
            cols17.nameColumn = "name";
            DataTable cols17s = getzxr(ctx);
            bindDataTable(cols17, cols17s);
            pCols.Add(cols17);
           
            return pCols;
        }

        //执行时点
        private DataTable getftsd(TreeCardRequestContext ctx)
        {
            // Both column types are passed as null, and the table has id and name columns so it
            // matches keyColumn "id" on the descriptor.
            DataTable dt = Ufida.T.IR.DTO.TableUtil.getDatatableInst(new string[] { "id", "name" }, new Type[] { null, null });

            // The bound is inclusive, so i runs 0 through 23 and gives 24 rows. Concatenation does
            // not zero-pad: i = 7 yields "7:00" and i = 23 yields "23:00".
            for (int i = 0; i <= 23; i++)
            {
                Ufida.T.IR.DTO.TableUtil.addDataRow(dt, new string[] { i + ":00", i + ":00" });
            }

            return dt;
        }

        //执行周期
        private DataTable getftzq(TreeCardRequestContext ctx)
        {

            DataTable dt = Ufida.T.IR.DTO.TableUtil.getDatatableInst(new string[] { "id", "name" }, new Type[] { null, null });

            // Days start at 1 and include 31, so there are 31 rows. i + "" turns 5 into "5" for
            // both id and name.
            for (int i = 1; i <= 31; i++)
            {
                Ufida.T.IR.DTO.TableUtil.addDataRow(dt, new string[] { i + "", i + "" });
            }

            return dt;
        }

        //方案编码--fabm
        private DataTable getfabm(TreeCardRequestContext ctx)
        {
            // Every "code/name" placeholder getter in this file has this same shape: two columns
            // and a single row of empty strings. The ctx parameter is not read.
            DataTable dt = Ufida.T.IR.DTO.TableUtil.getDatatableInst(new string[] { "code", "name" }, new Type[] { null, null });
            Ufida.T.IR.DTO.TableUtil.addDataRow(dt, new string[] { string.Empty, string.Empty });
            return dt;
        }

        //方案名称--famc
        private DataTable getfamc(TreeCardRequestContext ctx)
        {
            DataTable dt = Ufida.T.IR.DTO.TableUtil.getDatatableInst(new string[] { "code", "name" }, new Type[] { null, null });
            Ufida.T.IR.DTO.TableUtil.addDataRow(dt, new string[] { string.Empty, string.Empty });
            return dt;
        }

        //自定义参数--zdycs
        private DataTable getzdycs(TreeCardRequestContext ctx)
        {
            // Same one-empty-row shape as getfabm.
            DataTable dt = Ufida.T.IR.DTO.TableUtil.getDatatableInst(new string[] { "code", "name" }, new Type[] { null, null });
            Ufida.T.IR.DTO.TableUtil.addDataRow(dt, new string[] { string.Empty, string.Empty });
            return dt;
        }


        //创建人--cjr
        private DataTable getcjr(TreeCardRequestContext ctx)
        {
            DataTable dt = Ufida.T.IR.DTO.TableUtil.getDatatableInst(new string[] { "code", "name" }, new Type[] { null, null });
            Ufida.T.IR.DTO.TableUtil.addDataRow(dt, new string[] { string.Empty, string.Empty });
            return dt;
        }

        //创建时间--cjsj
        private DataTable getcjsj(TreeCardRequestContext ctx)
        {
            DataTable dt = Ufida.T.IR.DTO.TableUtil.getDatatableInst(new string[] { "code", "name" }, new Type[] { null, null });
            Ufida.T.IR.DTO.TableUtil.addDataRow(dt, new string[] { string.Empty, string.Empty });
            return dt;
        }

        //审核人--shr
        private DataTable getshr(TreeCardRequestContext ctx)
        {
            DataTable dt = Ufida.T.IR.DTO.TableUtil.getDatatableInst(new string[] { "code", "name" }, new Type[] { null, null });
            Ufida.T.IR.DTO.TableUtil.addDataRow(dt, new string[] { string.Empty, string.Empty });
            return dt;
        }

        //审核日期--shsj
        private DataTable getshsj(TreeCardRequestContext ctx)
        {
            DataTable dt = Ufida.T.IR.DTO.TableUtil.getDatatableInst(new string[] { "code", "name" }, new Type[] { null, null });
            Ufida.T.IR.DTO.TableUtil.addDataRow(dt, new string[] { string.Empty, string.Empty });
            return dt;
        }


        //备注--bz
        private DataTable getbz(TreeCardRequestContext ctx)
        {
            DataTable dt = Ufida.T.IR.DTO.TableUtil.getDatatableInst(new string[] { "code", "name" }, new Type[] { null, null });
            Ufida.T.IR.DTO.TableUtil.addDataRow(dt, new string[] { string.Empty, string.Empty });
            return dt;
        }

        //单据日期--djrq
        private DataTable getdjrq(TreeCardRequestContext ctx)
        {
            // Same one-empty-row shape, but the columns are named fieldName and title instead of
            // code and name.
            DataTable dt = Ufida.T.IR.DTO.TableUtil.getDatatableInst(new string[] { "fieldName", "title" }, new Type[] { null, null });
            Ufida.T.IR.DTO.TableUtil.addDataRow(dt, new string[] { string.Empty, string.Empty });
            return dt;
        }

        /// <summary>
        /// 通过枚举名获取枚举值
        /// </summary>
        /// <returns></returns>
        private DataTable getEnumItem(string enumName)
        {
            // The result table uses id and name, so descriptors bound to it must set keyColumn
            // "id".
            DataTable tb = Ufida.T.IR.DTO.TableUtil.getDatatableInst(new string[] { "id", "name" }, new Type[] { null, null });
            IEnumService serv = ServiceFactory.getService<IEnumService>();
            var types = serv.getEnumByName(enumName);
            // Each enum item contributes its Id and Name as one row. An enum with no items yields
            // a table with columns and no rows.
            foreach (EnumItem item in types.Items)
            {
                Ufida.T.IR.DTO.TableUtil.addDataRow(tb, new string[] { item.Id, item.Name });
            }
            // Sorting a DefaultView does not reorder the underlying rows. ToTable copies the rows
            // in view order into a new table, and that copy is what gets returned.
            tb.DefaultView.Sort = "id ASC";
            tb = tb.DefaultView.ToTable();
            return tb;
        }
        /// <summary>
        /// 获取核销维度设置
        /// </summary>
        /// <returns></returns>
        private DataTable getSKhxwdszTable()
        {
            // The six rows go in display order: three receipt choices, then three payment choices.
            // The ids are stored as strings in the id column.
            DataTable dataTable = CardModelBase.getDatatableInst(new string[] { "id", "name" }, new System.Type[] { null, null,typeof(bool) }) ;
            CardModel1.addDataRow(dataTable, new string[] { "15", "对账单与销货单/发票完全匹配的，生成“普通收款单”" });
            CardModel1.addDataRow(dataTable, new string[] { "79", "不核销，生成“直接收款单”" });
            CardModel1.addDataRow(dataTable, new string[] { "16", "不核销，生成“预收款单”" });
            CardModel1.addDataRow(dataTable, new string[] { "17", "对账单与进货单/发票完全匹配的，生成“普通付款单”" });
            CardModel1.addDataRow(dataTable, new string[] { "80", "不核销，生成“直接付款单”" });
            CardModel1.addDataRow(dataTable, new string[] { "18", "不核销，生成“预付款单”" });
            return dataTable;
        }

        /// <summary>
        /// 获取立账单据
        /// </summary>
        /// <returns></returns>
        private DataTable getlzdj()
        {
            DataTable dataTable = CardModelBase.getDatatableInst(new string[] { "code", "name" }, new System.Type[] { null, null, typeof(bool) });
            // The query aliases Name as code and Value as name, so each matching
            // account-information row becomes one option. The trailing * adds more columns, but
            // only code and name are copied.
            string querySql = @"select Name as code,Value as name,* from EAP_AccInformation where name in ('PUAccount','SAAccount')";
            DataTable dt = DBSessionFactory.getDBSession().findDataTable(querySql);
            // When the query returns no rows, the method returns the table with its columns and no
            // rows.
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    CardModel1.addDataRow( dataTable,new string[] { row["code"].ToString(), row["name"].ToString() });
                }
            }
            return dataTable;
        }

        /// <summary>
        /// 获取票据类型
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        private DataTable getpjlx(TreeCardRequestContext ctx)
        {
            DataTable dataTable = CardModelBase.getDatatableInst(new string[] { "id", "name" }, new System.Type[] { null, null, typeof(bool) });
            // Results are filtered to four item codes and exclude deleted and custom-use items.
            // The ORDER BY position order carries over, because rows are added in the order they
            // are read.
            string querySql = @"select id,name from eap_EnumItem 
                            where idEnum=18 and Code in ('01','02','03','04') and IsDeleted=0 and CustomUse=0
                            order by position";
            DataTable dt = DBSessionFactory.getDBSession().findDataTable(querySql);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    CardModel1.addDataRow(dataTable, new string[] { row["id"].ToString(), row["name"].ToString() });
                }
            }
            return dataTable;
        }

      

        /// <summary>
        /// 对账单据
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        private DataTable getdzdj(TreeCardRequestContext ctx)
        {
            // Voucher links to its voucher type by name and to its development config by menu
            // code. Only vouchers whose config has IsCheckAccount = 1 are returned. The raw query
            // result is returned with code and name columns.
            string sql = @"select Voucher.Name as code,Voucher.Title as name from eap_Voucher Voucher
                            inner join SM_VoucherType VoucherType on Voucher.Name=VoucherType.VoucherName
                            inner join EAP_DevVchConfig DevVchConfig on VoucherType.code=DevVchConfig.MenuCode
                            where DevVchConfig.IsCheckAccount=1";
            return DBSessionFactory.getDBSession().findDataTable(sql);
        }

        /// <summary>
        /// 系统单据
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        private DataTable getxtdj(TreeCardRequestContext ctx)
        {
            // The NOT IN on EAP_DevVchConfig menu codes keeps this list apart from getdzdj, which
            // returns only development-configured vouchers.
            string sql = @"select Voucher.Name as code,Voucher.Title as name from eap_Voucher Voucher
                            inner join IR_Reconciliation_DefaultDetail DefaultDetail on Voucher.Name=DefaultDetail.VoucherName
                            where DefaultDetail.VoucherName not in (select MenuCode from EAP_DevVchConfig) and DefaultDetail.VoucherName not in ('BankAccountStatement')";
            return DBSessionFactory.getDBSession().findDataTable(sql);
        }

        /// <summary>
        /// 目标单据
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        private DataTable getmbdj(TreeCardRequestContext ctx)
        {
            // Exactly these three voucher names can appear, each as one row if it exists in
            // eap_Voucher.
            string sql = @"select Voucher.Name as code,Voucher.Title as name from eap_Voucher Voucher
                            where Voucher.Name in ('ArapReceiveVoucher','ArapPaymentVoucher','ExpenseVoucher')";
            return DBSessionFactory.getDBSession().findDataTable(sql);
        }

        /// <summary>
        /// 获取对账单据字段与规则数据
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        private DataTable getdzdjzd(TreeCardRequestContext ctx)
        {
            // The inner union has three branches. The first returns header controls of vouchers
            // that are in DefaultDetail or have IsCheckAccount = 1, with the label blank for
            // check-account vouchers and "表头" otherwise. The second returns body columns of
            // check-account vouchers. The third returns body columns whose table ParentFieldName
            // matches a DefaultDetail details name. The outer select prefixes the details name and
            // appends the label. For example, body column Amount under details "Details" becomes
            // code "Details.Amount" with name "Title(表体)", while a header control keeps its plain
            // code and title.
            string querySql = @"select VoucherCode,case when voucherDetailCode='' then code else voucherDetailCode+'.'+code  end as code,case when voucherDetailName='' then name else 
                            name+'('+voucherDetailName+')' end as name,fieldType,voucherDetailName
                           from (
                            select Voucher.Name  as VoucherCode,VoucherControls.Name as code,VoucherControls.Title as name,VoucherControls.FieldType as fieldType,'' as voucherDetailCode,case when DevVchConfig.IsCheckAccount=1 then '' else  '表头' end as voucherDetailName 
                            from eap_VoucherControls VoucherControls
                            inner join eap_Voucher Voucher on VoucherControls.VoucherID=Voucher.ID
							inner join (select vouchername from IR_Reconciliation_DefaultDetail union select MenuCode from EAP_DevVchConfig where IsCheckAccount=1) DefaultDetail on Voucher.Name=DefaultDetail.VoucherName
                            inner join SM_VoucherType VoucherType on Voucher.Name=VoucherType.VoucherName
							left join EAP_DevVchConfig DevVchConfig on VoucherType.code=DevVchConfig.MenuCode
                            where VoucherControls.FieldType not in ('ID') and VoucherControls.ShowSysField=1
                          union all 
                            select Voucher.Name  as VoucherCode,VoucherTableColumn.Name as code,VoucherTableColumn.Title as name,VoucherTableColumn.FieldType as fieldType,DefaultDetail.DetailsName as voucherDetailCode,'表体' as voucherDetailName 
                            from eap_VoucherTableColumn VoucherTableColumn
                            inner join eap_Voucher Voucher on VoucherTableColumn.VoucherID=Voucher.ID
                            inner join eap_VoucherTable VoucherTable on Voucher.ID=VoucherTable.VoucherID and VoucherTableColumn.TableID=VoucherTable.ID
                            inner join SM_VoucherType VoucherType on Voucher.Name=VoucherType.VoucherName
                            inner join IR_Reconciliation_DefaultDetail DefaultDetail on Voucher.Name=DefaultDetail.VoucherName
                            inner join EAP_DevVchConfig DevVchConfig on VoucherType.code=DevVchConfig.MenuCode
                            where DevVchConfig.IsCheckAccount=1 and VoucherTableColumn.FieldType not in ('ID') and VoucherTableColumn.ShowSysField=1
                          union all
                            select Voucher.Name  as VoucherCode,VoucherTableColumn.Name as code,VoucherTableColumn.Title as name,VoucherTableColumn.FieldType as fieldType,DefaultDetail.DetailsName as voucherDetailCode,'表体' as voucherDetailName from eap_VoucherTableColumn VoucherTableColumn
                            inner join eap_Voucher Voucher on VoucherTableColumn.VoucherID=Voucher.ID
                            inner join eap_VoucherTable VoucherTable on Voucher.ID=VoucherTable.VoucherID and VoucherTableColumn.TableID=VoucherTable.ID
                            inner join IR_Reconciliation_DefaultDetail DefaultDetail on Voucher.Name=DefaultDetail.VoucherName and VoucherTable.ParentFieldName = DefaultDetail.detailsname
                            where VoucherTableColumn.FieldType not in ('ID') and VoucherTableColumn.ShowSysField=1
                            ) a";
            // UNION ALL does not remove duplicates, so a column matched by both body branches
            // appears once per branch. Fields of type ID and fields with ShowSysField other than 1
            // are excluded from every branch.
            return DBSessionFactory.getDBSession().findDataTable(querySql);
        }

        /// <summary>
        /// 获取系统单据字段与规则数据
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        private DataTable getxtdjzd(TreeCardRequestContext ctx)
        {
            // Unlike the other field queries, this one returns id and VoucherID columns, labels
            // header controls "表体" and body columns "明细", and applies no ShowSysField filter.
            string querySql = @"select VoucherControls.id as id, Voucher.ID  VoucherID,VoucherControls.Name as code,VoucherControls.Title as name,VoucherControls.FieldType as fieldType,'表体' as voucherDetailName 
                            from eap_VoucherControls VoucherControls
                            inner join eap_Voucher Voucher on VoucherControls.VoucherID=Voucher.ID
                            inner join SM_VoucherType VoucherType on Voucher.Name=VoucherType.VoucherName
                            inner join EAP_DevVchConfig DevVchConfig on VoucherType.code=DevVchConfig.MenuCode
                            where DevVchConfig.IsCheckAccount=1 and VoucherControls.FieldType not in ('ID')
                          union all 
                            select VoucherTableColumn.id as id, VoucherTableColumn.ID  VoucherID,VoucherTableColumn.Name as code,VoucherTableColumn.Title as name,VoucherTableColumn.FieldType as fieldType,'明细' as voucherDetailName 
                            from eap_VoucherTableColumn VoucherTableColumn
                            inner join eap_Voucher Voucher on VoucherTableColumn.VoucherID=Voucher.ID
                            inner join SM_VoucherType VoucherType on Voucher.Name=VoucherType.VoucherName
                            inner join EAP_DevVchConfig DevVchConfig on VoucherType.code=DevVchConfig.MenuCode
                            where DevVchConfig.IsCheckAccount=1 and VoucherTableColumn.FieldType not in ('ID')";
            return DBSessionFactory.getDBSession().findDataTable(querySql);
        }


        /// <summary>
        /// 获取目标单据字段与规则数据
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        private DataTable getmbdjzd(TreeCardRequestContext ctx)
        {
            // The branches cover header controls of check-account vouchers, header controls of the
            // three target vouchers minus a listed set of amount fields, and body columns of those
            // targets minus amount and tax columns. The removed body columns are those in the
            // expense voucher's Details table and those in the receive/payment vouchers'
            // ArapMultiSettleDetails table. The outer select builds "detail.field" codes and
            // "Title(label)" names in the same way as getdzdjzd.
            string querySql = @"select VoucherCode,case when voucherDetailCode='' then code else voucherDetailCode+'.'+code  end as code,case when voucherDetailName='' then name else 
                            name+'('+voucherDetailName+')' end as name,fieldType,voucherDetailName
                           from (
                            select Voucher.Name  as VoucherCode,VoucherControls.Name as code,VoucherControls.Title as name,VoucherControls.FieldType as fieldType,'' as voucherDetailCode,case when DevVchConfig.IsCheckAccount=1 then '' else  '表头' end as voucherDetailName  
                            from eap_VoucherControls VoucherControls
                            inner join eap_Voucher Voucher on VoucherControls.VoucherID=Voucher.ID
                            inner join SM_VoucherType VoucherType on Voucher.Name=VoucherType.VoucherName
                            inner join EAP_DevVchConfig DevVchConfig on VoucherType.code=DevVchConfig.MenuCode
                            where DevVchConfig.IsCheckAccount=1 and VoucherControls.FieldType not in ('ID') and VoucherControls.ShowSysField=1
                          union all 
                           select Voucher.Name  as VoucherCode,VoucherControls.Name as code,VoucherControls.Title as name,VoucherControls.FieldType as fieldType,'' as voucherDetailCode,'表头' as voucherDetailName from eap_VoucherControls VoucherControls
                            inner join eap_Voucher Voucher on VoucherControls.VoucherID=Voucher.ID
                            where Voucher.Name in ('ArapReceiveVoucher','ArapPaymentVoucher','ExpenseVoucher') and VoucherControls.FieldType not in ('ID') and VoucherControls.ShowSysField=1
                            and VoucherControls.id not in (select id from eap_VoucherControls where VoucherID in (select id from eap_Voucher where name in ('ArapReceiveVoucher','ArapPaymentVoucher','ExpenseVoucher')) and name in ('CancelOrigAmount','OrigOverPayment','CancelOrigAmount','OverPayment','OrigAmount','PaymentAmount','Allowances'))
                          union all 
                           select Voucher.Name  as VoucherCode,VoucherTableColumn.Name as code,VoucherTableColumn.Title as name,VoucherTableColumn.FieldType as fieldType,DefaultDetail.DetailsName as voucherDetailCode,'表体' as voucherDetailName from eap_VoucherTableColumn VoucherTableColumn
                            inner join eap_Voucher Voucher on VoucherTableColumn.VoucherID=Voucher.ID
                            inner join eap_VoucherTable VoucherTable on Voucher.ID=VoucherTable.VoucherID and VoucherTableColumn.TableID=VoucherTable.ID
                            inner join IR_Reconciliation_DefaultDetail DefaultDetail on Voucher.Name=DefaultDetail.VoucherName and VoucherTable.ParentFieldName = DefaultDetail.detailsname
                            where Voucher.Name in ('ArapReceiveVoucher','ArapPaymentVoucher','ExpenseVoucher') and VoucherTableColumn.FieldType not in ('ID') and VoucherTableColumn.ShowSysField=1
                            and VoucherTableColumn.id not in (select id from eap_VoucherTableColumn where VoucherID in (select id from eap_Voucher where name in ('ArapReceiveVoucher','ArapPaymentVoucher','ExpenseVoucher')) and TableID in (select id from eap_VoucherTable where VoucherID in (select id from eap_Voucher where name in ('ExpenseVoucher')) and ParentFieldName in ('Details')) and name in ('OrigAmount','Amount','OrigTax','OrigSettleAmount','TaxRate','DeductRate','OrigDeductAmount','ApportionedAmount','Tax','TaxAmount','DeductAmount'))
                            and VoucherTableColumn.id not in (select id from eap_VoucherTableColumn where VoucherID in (select id from eap_Voucher where name in ('ArapReceiveVoucher','ArapPaymentVoucher','ExpenseVoucher')) and TableID in (select id from eap_VoucherTable where VoucherID in (select id from eap_Voucher where name in ('ArapReceiveVoucher','ArapPaymentVoucher')) and ParentFieldName in ('ArapMultiSettleDetails')) and name in ('Amount','OrigTax','OrigSettleAmount','TaxRate','DeductRate','OrigDeductAmount','ApportionedAmount','Tax','TaxAmount','DeductAmount'))
                            ) a";
            return DBSessionFactory.getDBSession().findDataTable(querySql);
        }


        /// <summary>
        /// The session is obtained once, when a CardModel1 instance is constructed.
        /// </summary>
        private Ufida.T.EAP.Dal.DBSession dbSession = DBSessionFactory.getDBSession();

        //执行状态--zhzxsj
        private DataTable getzhzxsj(TreeCardRequestContext ctx)
        {
            // Same one-empty-row shape as the other placeholder getters. The values shown come
            // from the bound scheme, not from this table.
            DataTable dt = Ufida.T.IR.DTO.TableUtil.getDatatableInst(new string[] { "code", "name" }, new Type[] { null, null });
            Ufida.T.IR.DTO.TableUtil.addDataRow(dt, new string[] { string.Empty, string.Empty });
            return dt;
        }

        //执行结果--zxjg
        private DataTable getzxjg(TreeCardRequestContext ctx)
        {
            DataTable dt = Ufida.T.IR.DTO.TableUtil.getDatatableInst(new string[] { "code", "name" }, new Type[] { null, null });
            Ufida.T.IR.DTO.TableUtil.addDataRow(dt, new string[] { string.Empty, string.Empty });
            return dt;
        }

        //失败原因--sbyy
        private DataTable getsbyy(TreeCardRequestContext ctx)
        {
            DataTable dt = Ufida.T.IR.DTO.TableUtil.getDatatableInst(new string[] { "code", "name" }, new Type[] { null, null });
            Ufida.T.IR.DTO.TableUtil.addDataRow(dt, new string[] { string.Empty, string.Empty });
            return dt;
        }

        //执行人--zxr
        private DataTable getzxr(TreeCardRequestContext ctx)
        {
            DataTable dt = Ufida.T.IR.DTO.TableUtil.getDatatableInst(new string[] { "code", "name" }, new Type[] { null, null });
            Ufida.T.IR.DTO.TableUtil.addDataRow(dt, new string[] { string.Empty, string.Empty });
            return dt;
        }

        #region 反射查询方法
        
        /// <summary>
        /// The id is passed straight to the scheme service's FindById. mdlInfo and ctx are not
        /// used.
        /// </summary>
        public override DTO getDTO(object id, DataModel mdlInfo, TreeCardRequestContext ctx)
        {
            return ServiceFactory.getService<IIRReconciliationSchemeService>().FindById(id);
        }

        public override DTO getDTOInstance(DataModel mdlInfo, TreeCardRequestContext ctx)
        {
            // The business-process object creates the base instance, and the lines after it
            // overwrite or add defaults. Because GetInstance runs first, these defaults take
            // precedence over whatever it set for the same properties.
            IRReconciliationSchemeDTO dto = new IRReconciliationSchemeBP().GetInstance(null);

            // DateTime.Now is the server's local time at the moment the blank card is requested,
            // not the time of saving.
            dto.CreatedTime = System.DateTime.Now;
            // The cast with "as" gives null when the current user is not a UserInfo, and the next
            // line then throws NullReferenceException. A UserInfo user is therefore a
            // precondition.
            UserInfo user = TPContext.Current.User as UserInfo;
            dto.MakerId = user.PersonId;

            dto.Maker = user.PersonName;
            // IsDefault and ReconciliatioinType get fixed values for every new scheme.
            dto.IsDefault = 0;
            dto.ReconciliatioinType = 2;
            IEnumService enumService = ServiceFactory.getService<IEnumService>();
            // The default dimension is looked up by the enum item code "02" of
            // ReconciliationDimension, so that item must exist for a new scheme to get a
            // dimension.
            dto.ReconciliationDimension = enumService.GetEnumItembyCode("ReconciliationDimension", "02");
            return dto;
        }

        #endregion

        protected override string getActionEditState(DataModel mdlInfo, DTO dto)
        {
            IRReconciliationSchemeDTO refDTO = dto as IRReconciliationSchemeDTO;

            // The base decides the state first, and this method can only tighten it to "Read".
            string actionEditState = base.getActionEditState(mdlInfo, dto);

            // A null dto, a dto of another type, or an Auditor whose ToString is empty keeps the
            // base state. Once any auditor is recorded, the scheme opens read-only whatever the
            // base returned.
            if (refDTO != null && refDTO.Auditor != null && !string.IsNullOrEmpty(refDTO.Auditor.ToString()))
            {
                actionEditState = "Read";
            }
            return actionEditState;
        }
    }
}
