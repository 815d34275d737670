/*
 * Holds one wages settlement voucher that is split by accounting item, together with its detail
 * rows, as a serializable DTO. Each property setter passes the field name, the value still in the
 * field and the new value to the inherited ToChanged before it stores the new value. Clone builds
 * a separate copy: related DTOs and detail rows are cloned through their own Clone, ids and plain
 * values are assigned, and the inherited change list and dynamic-property lists are carried over.
 * The copy is filled with RecordChange off and gets the source's RecordChange value back as its
 * last step.
 */
namespace Ufida.T.WA.DTO
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Dynamic;
    using Ufida.T.EAP.Domains;
    using Ufida.T.AA.DTO;
    using Ufida.T.AA.FI.DTO;

    /// <summary>
    /// 按核算项目拆分发放的工资结算单
    /// </summary>
    [Serializable]
    public class SplitPrintWagesSettleVoucherDTO : Ufida.T.EAP.Domains.DTO
    {
        #region 字段
        /// <summary>
        /// The DateTime fields are not nullable, so an unset date reads as DateTime.MinValue rather
        /// than null.
        /// </summary>
        private DateTime voucherDate;    //单据日期
        private string sysCode;    //单据编号
        private DateTime wagesDate;    //归属期间-日期
        /// <summary>
        /// Each object-typed id here (idWagesType, idGiveOutAccount, idHandler, idMarketingOrgan,
        /// idProject, idPerson, makerId, reviserId, auditorId) sits beside a DTO or name field for
        /// the same thing, and no setter keeps a pair in step, so setting one leaves the other as
        /// it was.
        /// </summary>
        private object idWagesType;    //期间编码
        private WageClassDTO wagesType;    //期间
        /// <summary>
        /// Clone still copies this field and wagesPeriodNew by plain assignment.
        /// </summary>
        private EnumItem wagesPeriod;    //字段已经弃用
        private EnumItem wagesPeriodNew;    //字段含义变化了-已弃用-用于存放不明确类型的期间
        /// <summary>
        /// WagesYear and WagesMonth accept any int, because no setter in this class checks a range.
        /// </summary>
        private int wagesYear;    //期间年
        private int wagesMonth;    //期间月
        /// <summary>
        /// This total and actualGiveOutTotal are nullable decimals, so null stays distinct from 0
        /// and Clone passes null through unchanged.
        /// </summary>
        private decimal? shouldGiveOutTotal;    //应发合计
        private decimal? actualGiveOutTotal;    //实发合计
        private object idGiveOutAccount;    //发放账户
        private BankAccountDTO giveOutAccount;    //发放账户
        private DateTime giveOutDate;    //发放日期
        private string memo;    //备注
        private string voucherStatement;    //单据摘要
        private EnumItem voucherState;    //单据状态
        private string maker;    //制单人
        private object makerId;    //制单人
        private DateTime madeDate;    //制单日期
        private string reviser;    //修改人
        private object reviserId;    //修改人
        private object idHandler;    //经办人
        private PersonDTO handler;    //经办人
        private object idMarketingOrgan;    //销售组织
        private MarketingOrganDTO marketingOrgan;    //销售组织
        private DateTime auditedDate;    //审核日期
        private string auditor;    //审核人
        private object auditorId;    //审核人
        private DateTime createdTime;    //创建时间
        private bool isAuto;    //单据是否自动生成
        private string docId;    //删除单据id集合
        /// <summary>
        /// Nothing in this class increments the print count; it changes only through its setter and
        /// is copied by Clone.
        /// </summary>
        private int printCount;    //打印次数
        private bool isCarriedForwardOut;    //是否已完成转出结转
        private bool isCarriedForwardIn;    //是否已完成转入结转
        private bool isModifiedCode;    //是否已修改单据编号
        private bool isReCaculate;    //是否是重算单据
        private object idProject;    //项目
        private ProjectDTO project;    //项目
        /// <summary>
        /// The person's code and name are stored as separate strings and are not read from the
        /// person DTO, so they can differ from it.
        /// </summary>
        private string personCode;    //人员编码
        private string personName;    //人员名称
        private PersonDTO person;    //人员
        private object idPerson;    //人员
        #endregion

        #region 属性
        /// <summary>
        /// 单据日期
        /// </summary>
        public DateTime VoucherDate
        {
            get { return this.voucherDate; }
            // ToChanged must receive the value still held in the field, so the call has to stay
            // ahead of the assignment; if the two were swapped, the new value would be passed
            // twice.
            set { this.ToChanged("voucherDate", this.voucherDate, value); this.voucherDate = value; }
        }
        /// <summary>
        /// 单据编号
        /// </summary>
        public string SysCode
        {
            get { return this.sysCode; }
            set { this.ToChanged("sysCode", this.sysCode, value); this.sysCode = value; }
        }
        /// <summary>
        /// 归属期间-日期
        /// </summary>
        public DateTime WagesDate
        {
            get { return this.wagesDate; }
            set { this.ToChanged("wagesDate", this.wagesDate, value); this.wagesDate = value; }
        }
        /// <summary>
        /// 期间编码
        /// </summary>
        public object IdWagesType
        {
            get { return this.idWagesType; }
            set { this.ToChanged("idWagesType", this.idWagesType, value); this.idWagesType = value; }
        }
        /// <summary>
        /// 期间
        /// </summary>
        public WageClassDTO WagesType
        {
            get { return wagesType; }
            set { this.ToChanged("wagesType", this.wagesType, value); this.wagesType = value; }
        }
        /// <summary>
        /// 字段已经弃用
        /// </summary>
        public EnumItem WagesPeriod
        {
            get { return this.wagesPeriod; }
            set { this.ToChanged("wagesPeriod", this.wagesPeriod, value); this.wagesPeriod = value; }
        }
        /// <summary>
        /// 字段已经弃用-用于存放不明确类型的期间
        /// </summary>
        public EnumItem WagesPeriodNew
        {
            get { return this.wagesPeriodNew; }
            set { this.ToChanged("wagesPeriodNew", this.wagesPeriodNew, value); this.wagesPeriodNew = value; }
        }
        /// <summary>
        /// 期间年
        /// </summary>
        public int WagesYear
        {
            get { return this.wagesYear; }
            set { this.ToChanged("wagesYear", this.wagesYear, value); this.wagesYear = value; }
        }
        /// <summary>
        /// 期间月
        /// </summary>
        public int WagesMonth
        {
            get { return this.wagesMonth; }
            set { this.ToChanged("wagesMonth", this.wagesMonth, value); this.wagesMonth = value; }
        }
        /// <summary>
        /// 应发合计
        /// </summary>
        public decimal? ShouldGiveOutTotal
        {
            get { return this.shouldGiveOutTotal; }
            set { this.ToChanged("shouldGiveOutTotal", this.shouldGiveOutTotal, value); this.shouldGiveOutTotal = value; }
        }
        /// <summary>
        /// 实发合计
        /// </summary>
        public decimal? ActualGiveOutTotal
        {
            get { return this.actualGiveOutTotal; }
            set { this.ToChanged("actualGiveOutTotal", this.actualGiveOutTotal, value); this.actualGiveOutTotal = value; }
        }
        /// <summary>
        /// 发放账户
        /// </summary>
        public object IdGiveOutAccount
        {
            get { return this.idGiveOutAccount; }
            set { this.ToChanged("idGiveOutAccount", this.idGiveOutAccount, value); this.idGiveOutAccount = value; }
        }
        /// <summary>
        /// 发放账户
        /// </summary>
        public BankAccountDTO GiveOutAccount
        {
            get { return giveOutAccount; }
            set { this.ToChanged("giveOutAccount", this.giveOutAccount, value); this.giveOutAccount = value; }
        }
        /// <summary>
        /// 发放日期
        /// </summary>
        public DateTime GiveOutDate
        {
            get { return this.giveOutDate; }
            set { this.ToChanged("giveOutDate", this.giveOutDate, value); this.giveOutDate = value; }
        }
        /// <summary>
        /// 备注
        /// </summary>
        public string Memo
        {
            get { return this.memo; }
            set { this.ToChanged("memo", this.memo, value); this.memo = value; }
        }
        /// <summary>
        /// 单据摘要
        /// </summary>
        public string VoucherStatement
        {
            get { return this.voucherStatement; }
            set { this.ToChanged("voucherStatement", this.voucherStatement, value); this.voucherStatement = value; }
        }
        /// <summary>
        /// 单据状态
        /// </summary>
        public EnumItem VoucherState
        {
            get { return this.voucherState; }
            set { this.ToChanged("voucherState", this.voucherState, value); this.voucherState = value; }
        }
        /// <summary>
        /// 制单人
        /// </summary>
        public string Maker
        {
            get { return this.maker; }
            set { this.ToChanged("maker", this.maker, value); this.maker = value; }
        }
        /// <summary>
        /// 制单人
        /// </summary>
        public object MakerId
        {
            get { return this.makerId; }
            set { this.ToChanged("makerId", this.makerId, value); this.makerId = value; }
        }
        /// <summary>
        /// 制单日期
        /// </summary>
        public DateTime MadeDate
        {
            get { return this.madeDate; }
            set { this.ToChanged("madeDate", this.madeDate, value); this.madeDate = value; }
        }
        /// <summary>
        /// 修改人
        /// </summary>
        public string Reviser
        {
            get { return this.reviser; }
            set { this.ToChanged("reviser", this.reviser, value); this.reviser = value; }
        }
        /// <summary>
        /// 修改人
        /// </summary>
        public object ReviserId
        {
            get { return this.reviserId; }
            set { this.ToChanged("reviserId", this.reviserId, value); this.reviserId = value; }
        }
        /// <summary>
        /// 经办人
        /// </summary>
        public object IdHandler
        {
            get { return this.idHandler; }
            set { this.ToChanged("idHandler", this.idHandler, value); this.idHandler = value; }
        }
        /// <summary>
        /// 经办人
        /// </summary>
        public PersonDTO Handler
        {
            get { return handler; }
            set { this.ToChanged("handler", this.handler, value); this.handler = value; }
        }
        /// <summary>
        /// 销售组织
        /// </summary>
        public object IdMarketingOrgan
        {
            get { return this.idMarketingOrgan; }
            set { this.ToChanged("idMarketingOrgan", this.idMarketingOrgan, value); this.idMarketingOrgan = value; }
        }
        /// <summary>
        /// 销售组织
        /// </summary>
        public MarketingOrganDTO MarketingOrgan
        {
            get { return marketingOrgan; }
            set { this.ToChanged("marketingOrgan", this.marketingOrgan, value); this.marketingOrgan = value; }
        }
        /// <summary>
        /// 审核日期
        /// </summary>
        public DateTime AuditedDate
        {
            get { return this.auditedDate; }
            set { this.ToChanged("auditedDate", this.auditedDate, value); this.auditedDate = value; }
        }
        /// <summary>
        /// 审核人
        /// </summary>
        public string Auditor
        {
            get { return this.auditor; }
            set { this.ToChanged("auditor", this.auditor, value); this.auditor = value; }
        }
        /// <summary>
        /// 审核人
        /// </summary>
        public object AuditorId
        {
            get { return this.auditorId; }
            set { this.ToChanged("auditorId", this.auditorId, value); this.auditorId = value; }
        }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreatedTime
        {
            get { return this.createdTime; }
            set { this.ToChanged("createdTime", this.createdTime, value); this.createdTime = value; }
        }

        /// <summary>
        /// The list starts empty and the setter cannot make it null, so Clone can loop over it
        /// without a null check.
        /// </summary>
        private IList<SplitPrintWagesSettleVoucherDetailDTO> details = new List<SplitPrintWagesSettleVoucherDetailDTO>();
        /// <summary>
        /// 工资结算单明细
        /// </summary>
        public IList<SplitPrintWagesSettleVoucherDetailDTO> Details
        {
            get { return this.details; }
            set
            {
                // A null value is ignored outright, so the current list stays and ToChanged is not
                // called.
                if (value == null)
                {
                    return;
                }
                // Only the list reference is recorded and replaced. The list is stored as given
                // and not copied, so later edits made through either reference reach this voucher.
                this.ToChanged("details", this.details, value);
                this.details = value;
            }
        }

        /// <summary>
        /// 单据是否自动生成
        /// </summary>
        public bool IsAuto
        {
            get { return this.isAuto; }
            set { this.ToChanged("isAuto", this.isAuto, value); this.isAuto = value; }
        }
        /// <summary>
        /// 删除单据id集合
        /// </summary>
        public string DocId
        {
            get { return this.docId; }
            set { this.ToChanged("docId", this.docId, value); this.docId = value; }
        }
        /// <summary>
        /// 打印次数
        /// </summary>
        public int PrintCount
        {
            get { return this.printCount; }
            set { this.ToChanged("printCount", this.printCount, value); this.printCount = value; }
        }
        /// <summary>
        /// 是否已完成转出结转
        /// </summary>
        public bool IsCarriedForwardOut
        {
            get { return this.isCarriedForwardOut; }
            set { this.ToChanged("isCarriedForwardOut", this.isCarriedForwardOut, value); this.isCarriedForwardOut = value; }
        }
        /// <summary>
        /// 是否已完成转入结转
        /// </summary>
        public bool IsCarriedForwardIn
        {
            get { return this.isCarriedForwardIn; }
            set { this.ToChanged("isCarriedForwardIn", this.isCarriedForwardIn, value); this.isCarriedForwardIn = value; }
        }
        /// <summary>
        /// 是否已修改单据编号
        /// </summary>
        public bool IsModifiedCode
        {
            get { return this.isModifiedCode; }
            set { this.ToChanged("isModifiedCode", this.isModifiedCode, value); this.isModifiedCode = value; }
        }
        /// <summary>
        /// 是否是重算单据
        /// </summary>
        public bool IsReCaculate
        {
            get { return this.isReCaculate; }
            set { this.ToChanged("isReCaculate", this.isReCaculate, value); this.isReCaculate = value; }
        }
        /// <summary>
        /// 项目
        /// </summary>
        public object IdProject
        {
            get { return this.idProject; }
            set { this.ToChanged("idProject", this.idProject, value); this.idProject = value; }
        }
        /// <summary>
        /// 项目
        /// </summary>
        public ProjectDTO Project
        {
            get { return project; }
            set { this.ToChanged("project", this.project, value); this.project = value; }
        }
        /// <summary>
        /// 人员编码
        /// </summary>
        public string PersonCode
        {
            get { return this.personCode; }
            set { this.ToChanged("personCode", this.personCode, value); this.personCode = value; }
        }
        /// <summary>
        /// 人员名称
        /// </summary>
        public string PersonName
        {
            get { return this.personName; }
            set { this.ToChanged("personName", this.personName, value); this.personName = value; }
        }
        /// <summary>
        /// 人员
        /// </summary>
        public PersonDTO Person
        {
            get { return person; }
            set { this.ToChanged("person", this.person, value); this.person = value; }
        }
        /// <summary>
        /// 人员
        /// </summary>
        public object IdPerson
        {
            get { return this.idPerson; }
            set { this.ToChanged("idPerson", this.idPerson, value); this.idPerson = value; }
        }

        #endregion

        #region 克隆
        /// <summary>
        /// Returns the copy typed as object, so callers cast it back. Fields are written directly
        /// instead of through the setters, so filling the copy makes no ToChanged calls for them.
        /// </summary>
        public override object Clone()
        {
            SplitPrintWagesSettleVoucherDTO obj = new SplitPrintWagesSettleVoucherDTO();
            // RecordChange is switched off before the inherited ID, Code and Ts are assigned, and
            // it takes the source's value only at the end, after ChangedProperty has been copied.
            obj.RecordChange = false;
            obj.ID = this.ID;
            obj.Code = this.Code;
            obj.sysCode = this.sysCode;
            obj.Ts = this.Ts;
            obj.personCode = this.personCode;
            obj.personName = this.personName;
            obj.idPerson = this.idPerson;
            obj.idProject = this.idProject;
            // A related DTO is cloned only when it is present, so a null one stays null in the
            // copy, while its id field is copied either way.
            if (this.project != null)
            {
                obj.project = (ProjectDTO)this.project.Clone();
            }
            // EnumItem fields, including voucherState, are copied by assignment and not cloned.
            obj.wagesPeriod = this.wagesPeriod;
            obj.wagesPeriodNew = this.wagesPeriodNew;
            obj.wagesYear = this.wagesYear;
            obj.wagesMonth = this.wagesMonth;
            obj.voucherDate = this.voucherDate;
            obj.wagesDate = this.wagesDate;
            obj.shouldGiveOutTotal = this.shouldGiveOutTotal;
            obj.actualGiveOutTotal = this.actualGiveOutTotal;
            // Only the account id is assigned here; the giveOutAccount DTO is cloned further down.
            obj.idGiveOutAccount = this.idGiveOutAccount;
            obj.giveOutDate = this.giveOutDate;
            obj.memo = this.memo;
            obj.voucherStatement = this.voucherStatement;
            obj.voucherState = this.voucherState;
            obj.madeDate = this.madeDate;
            obj.maker = this.maker;
            obj.makerId = this.makerId;
            obj.reviser = this.reviser;
            obj.reviserId = this.reviserId;
            // The handler and marketingOrgan DTOs for these ids are cloned after the detail rows.
            obj.idHandler = this.idHandler;
            obj.idMarketingOrgan = this.idMarketingOrgan;
            obj.auditedDate = this.auditedDate;
            obj.auditor = this.auditor;
            obj.auditorId = this.auditorId;
            obj.createdTime = this.createdTime;
            obj.isAuto = this.isAuto;
            obj.docId = this.docId;
            obj.printCount = this.printCount;
            obj.isModifiedCode = this.isModifiedCode;
            obj.isReCaculate = this.isReCaculate;
            obj.isCarriedForwardOut = this.isCarriedForwardOut;
            obj.isCarriedForwardIn = this.isCarriedForwardIn;
            obj.idWagesType = this.idWagesType;

            // The copy's details list starts empty because the field initializer gives each new
            // instance its own list, so the cloned rows keep the source order.
            foreach (SplitPrintWagesSettleVoucherDetailDTO item in this.details)
            {
                obj.details.Add((SplitPrintWagesSettleVoucherDetailDTO)item.Clone());
            }

            // person and handler are both PersonDTO, and each is cloned through its own Clone
            // call.
            if (this.person != null)
            {
                obj.person = (PersonDTO)this.person.Clone();
            }

            // idWagesType was already assigned above, so only the WageClassDTO is cloned here.
            if (this.wagesType != null)
            {
                obj.wagesType = (WageClassDTO)this.wagesType.Clone();
            }

            if (this.giveOutAccount != null)
            {
                obj.giveOutAccount = (BankAccountDTO)this.giveOutAccount.Clone();
            }

            if (this.handler != null)
            {
                obj.handler = (PersonDTO)this.handler.Clone();
            }

            if (this.marketingOrgan != null)
            {
                obj.marketingOrgan = (MarketingOrganDTO)this.marketingOrgan.Clone();
            }
            // The copy carries the source's changed-property entries and does not start with an
            // empty change list.
            obj.ChangedProperty.AddRange(this.ChangedProperty);
            // The keys go in with one AddRange and the values below are appended in source order,
            // so each key and its value keep the same relative position.
            obj.DynamicPropertyKeys.AddRange(this.DynamicPropertyKeys);
            foreach (var item in this.DynamicPropertyValues)
            {
                // 值类型只做了浅复制
                if (item is ICloneable)
                {
                    // A value that implements ICloneable gets its own copy, and any other value,
                    // null included, is added as the same reference.
                    obj.DynamicPropertyValues.Add(((ICloneable)item).Clone());
                }
                else
                {
                    obj.DynamicPropertyValues.Add(item);
                }
            }
            // This is set last so that the copy ends with the source's RecordChange setting only
            // after every field and list above has been filled.
            obj.RecordChange = this.RecordChange;
            return obj;
        }
        #endregion
    }
}
