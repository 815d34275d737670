/*
 * Holds the header of a wage settlement voucher and its detail lines, and passes every property
 * change through the base DTO's ToChanged before the new value is stored. Clone builds a separate
 * copy. It copies plain values and ids field by field, clones the related DTOs and every detail
 * line, and carries over the base's changed-property list and dynamic properties while change
 * recording on the copy is off. SetHeadInfoByDetails reads the details, so they must be filled
 * before it is called. It feeds one value per line into the nested HeadInfo tracker and gives the
 * header a project only when every line agrees on one.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;
using Ufida.T.AA.DTO;
using Ufida.T.AA.FI.DTO;

namespace Ufida.T.WA.DTO
{
    /// <summary>
    /// 薪酬分配凭证
    /// </summary>
    [Serializable]
    public class WagesSettleVoucherDTO : Ufida.T.EAP.Domains.DTO
    {
        #region 自身属性
        /// <summary>
        /// 凭证日期
        /// </summary>
        private DateTime voucherDate;
        public DateTime VoucherDate
        {
            get { return voucherDate; }
            set
            {
                // Each setter in the class works this way: ToChanged receives the field's name,
                // its old value and the new value before the field is overwritten. Swapping the
                // two lines would pass the new value as both old and new.
                this.ToChanged("voucherDate", voucherDate, value);
                voucherDate = value;
            }
        }

        /// <summary>
        /// 需求系统ID
        /// </summary>
        private string sysCode;
        public string SysCode
        {
            get { return sysCode; }
            set
            {
                this.ToChanged("sysCode", sysCode, value);
                sysCode = value;
            }
        }

        /// <summary>
        /// 工资日期
        /// </summary>
        private DateTime wagesDate;
        public DateTime WagesDate
        {
            get { return wagesDate; }
            set
            {
                this.ToChanged("wagesDate", wagesDate, value);
                wagesDate = value;
            }
        }


        /// <summary>
        /// 发放工资Id
        /// </summary>
        private object idWagesType;
        /// <summary>
        /// The id and the WagesType object below are stored separately. Setting one leaves the
        /// other unchanged, and nothing here keeps them in step.
        /// </summary>
        public object IdWagesType
        {
            get { return idWagesType; }
            set
            {
                this.ToChanged("idWagesType", idWagesType, value);
                idWagesType = value;
            }
        }

        /// <summary>
        /// 发放工资
        /// </summary>
        private WageClassDTO wagesType;
        public WageClassDTO WagesType
        {
            get { return wagesType; }
            set
            {
                this.ToChanged("wagesType", wagesType, value);
                wagesType = value;
            }
        }

        /// <summary>
        /// 工资周期（旧版本）
        /// </summary>
        private EnumItem wagesPeriod;
        /// <summary>
        /// The older period and WagesPeriodNew are held side by side, and Clone copies both as they
        /// are.
        /// </summary>
        public EnumItem WagesPeriod
        {
            get { return wagesPeriod; }
            set
            {
                this.ToChanged("wagesPeriod", wagesPeriod, value);
                wagesPeriod = value;
            }
        }


        //新版本工资周期
        private EnumItem wagesPeriodNew;
        public EnumItem WagesPeriodNew
        {
            get { return wagesPeriodNew; }
            set
            {
                this.ToChanged("wagesPeriodNew", wagesPeriodNew, value);
                wagesPeriodNew = value;
            }
        }

        /// <summary>
        /// 工资年、月
        /// </summary>
        private int wagesYear;
        /// <summary>
        /// The setter accepts any int, so no range check is made here; a month of 13 or a year of 0
        /// would be stored and recorded unchanged.
        /// </summary>
        public int WagesYear
        {
            get { return wagesYear; }
            set
            {
                this.ToChanged("wagesYear", wagesYear, value);
                wagesYear = value;
            }
        }
        /// <summary>
        /// Paired with wagesYear, this is passed to ToChanged under the name "wagesMonth".
        /// </summary>
        private int wagesMonth;
        public int WagesMonth
        {
            get { return wagesMonth; }
            set
            {
                this.ToChanged("wagesMonth", wagesMonth, value);
                wagesMonth = value;
            }
        }

        /// <summary>
        /// 应发合计
        /// </summary>
        private decimal? shouldGiveOutTotal;
        /// <summary>
        /// Being nullable, a total that was never filled stays null and is not treated as 0. Clone
        /// copies it with no conversion.
        /// </summary>
        public decimal? ShouldGiveOutTotal
        {
            get { return shouldGiveOutTotal; }
            set
            {
                this.ToChanged("shouldGiveOutTotal", shouldGiveOutTotal, value);
                shouldGiveOutTotal = value;
            }
        }

        /// <summary>
        /// 实发合计
        /// </summary>
        private decimal? actualGiveOutTotal;
        public decimal? ActualGiveOutTotal
        {
            get { return actualGiveOutTotal; }
            set
            {
                this.ToChanged("actualGiveOutTotal", actualGiveOutTotal, value);
                actualGiveOutTotal = value;
            }
        }

        /// <summary>
        /// 发放账户
        /// </summary>
        private object idGiveOutAccount;
        /// <summary>
        /// An untyped id that sits beside the GiveOutAccount DTO. Clone copies the id directly but
        /// clones the DTO.
        /// </summary>
        public object IdGiveOutAccount
        {
            get
            {
                return idGiveOutAccount;
            }
            set
            {
                this.ToChanged("idGiveOutAccount", idGiveOutAccount, value);
                idGiveOutAccount = value;
            }
        }
        private Ufida.T.AA.DTO.BankAccountDTO giveOutAccount;

        /// <summary>
        /// 发放账户
        /// </summary>
        public Ufida.T.AA.DTO.BankAccountDTO GiveOutAccount
        {
            get { return giveOutAccount; }
            set
            {
                this.ToChanged("giveOutAccount", giveOutAccount, value);
                this.giveOutAccount = value;
            }
        }

        /// <summary>
        /// 发放日期
        /// </summary>
        private DateTime giveOutDate;
        public DateTime GiveOutDate
        {
            get { return giveOutDate; }
            set
            {
                this.ToChanged("giveOutDate", giveOutDate, value);
                giveOutDate = value;
            }
        }

        /// <summary>
        /// 摘要
        /// </summary>
        private string memo;
        /// <summary>
        /// Memo and VoucherStatement are separate fields, each recorded under its own name.
        /// </summary>
        public string Memo
        {
            get { return memo; }
            set
            {
                this.ToChanged("memo", memo, value);
                memo = value;
            }
        }

        /// <summary>
        /// 凭证摘要
        /// </summary>
        private String voucherStatement;
        public String VoucherStatement
        {
            get { return voucherStatement; }
            set
            {
                this.ToChanged("voucherStatement", voucherStatement, value);
                voucherStatement = value;
            }
        }

        /// <summary>
        /// 制单状态
        /// </summary>
        private EnumItem voucherState;
        /// <summary>
        /// Like the other EnumItem members, Clone assigns this directly instead of cloning it, so a
        /// copy refers to the same item as its source.
        /// </summary>
        public EnumItem VoucherState
        {
            get { return voucherState; }
            set
            {
                this.ToChanged("voucherState", voucherState, value);
                voucherState = value;
            }
        }

        /// <summary>
        /// 制单人
        /// </summary>
        private String maker;
        public String Maker
        {
            get { return maker; }
            set
            {
                this.ToChanged("maker", maker, value);
                maker = value;
            }
        }

         /// <summary>
        /// 制单人id
        /// </summary>
        private Object makerId;
        public Object MakerId
        {
            get { return makerId; }
            set
            {
                this.ToChanged("makerId", makerId, value);
                makerId = value;
            }
        }

         /// <summary>
        /// 制单时间
        /// </summary>
        private DateTime madeDate;
        public DateTime MadeDate
        {
            get { return madeDate; }
            set
            {
                this.ToChanged("madeDate", madeDate, value);
                madeDate = value;
            }
        }

        /// <summary>
        /// 修改人
        /// </summary>
        private String reviser;
        public String Reviser
        {
            get { return reviser; }
            set
            {
                this.ToChanged("reviser", reviser, value);
                reviser = value;
            }
        }

         /// <summary>
        /// 修改人id
        /// </summary>
        private Object reviserId;
        public Object ReviserId
        {
            get { return reviserId; }
            set
            {
                this.ToChanged("reviserId", reviserId, value);
                reviserId = value;
            }
        }

        /// <summary>
        /// 经办人Id
        /// </summary>
        private object idHandler;
        /// <summary>
        /// Handler is the DTO paired with this id. Neither setter touches the other.
        /// </summary>
        public Object IdHandler
        {
            get
            {
                return idHandler;
            }
            set
            {
                this.ToChanged("idHandler", idHandler, value);
                idHandler = value;
            }
        }

        /// <summary>
        /// 经办人
        /// </summary>
        private Ufida.T.AA.DTO.PersonDTO handler;
        public Ufida.T.AA.DTO.PersonDTO Handler
        {
            get { return handler; }
            set
            {
                this.ToChanged("handler", handler, value);
                this.handler = value;
            }
        }

        /// <summary>
        /// 营销机构Id
        /// </summary>
        private object idMarketingOrgan;
        /// <summary>
        /// This id and the MarketingOrgan DTO below are copied differently by Clone: the id is
        /// assigned, the DTO is cloned when it is not null.
        /// </summary>
        public object IdMarketingOrgan
        {
            get
            {
                return idMarketingOrgan;
            }
            set
            {
                this.ToChanged("idMarketingOrgan", idMarketingOrgan, value);
                idMarketingOrgan = value;
            }
        }

        /// <summary>
        /// 营销机构
        /// </summary>
        private Ufida.T.AA.DTO.MarketingOrganDTO marketingOrgan;
        public Ufida.T.AA.DTO.MarketingOrganDTO MarketingOrgan
        {
            get { return marketingOrgan; }
            set
            {
                this.ToChanged("marketingOrgan", marketingOrgan, value);
                this.marketingOrgan = value;
            }
        }
        

        /// <summary>
        /// 审核时间
        /// </summary>
        private DateTime auditedDate;
        public DateTime AuditedDate
        {
            get { return auditedDate; }
            set
            {
                this.ToChanged("auditedDate", auditedDate, value);
                auditedDate = value;
            }
        }

        /// <summary>
        /// 审核人
        /// </summary>
        private String auditor;
        public String Auditor
        {
            get { return auditor; }
            set
            {
                this.ToChanged("auditor", auditor, value);
                auditor = value;
            }
        }

         /// <summary>
        /// 审核人id
        /// </summary>
        private Object auditorId;
        public Object AuditorId
        {
            get { return auditorId; }
            set
            {
                this.ToChanged("auditorId", auditorId, value);
                auditorId = value;
            }
        }

        /// <summary>
        /// 是否已发放
        /// </summary>
        private EnumItem isGiveOut;
        /// <summary>
        /// Whether the wages have been paid out is kept as an EnumItem, not a bool, and is shared
        /// by reference with any clone.
        /// </summary>
        public EnumItem IsGiveOut
        {
            get { return isGiveOut; }
            set
            {
                this.ToChanged("isGiveOut", isGiveOut, value);
                isGiveOut = value;
            }
        }

        /// <summary>
        /// 发放人
        /// </summary>
        private String giveOuter;
        public String GiveOuter
        {
            get { return giveOuter; }
            set
            {
                this.ToChanged("giveOuter", giveOuter, value);
                giveOuter = value;
            }
        }

         /// <summary>
        /// 发放人id
        /// </summary>
        private Object giveOuterId;
        public Object GiveOuterId
        {
            get { return giveOuterId; }
            set
            {
                this.ToChanged("giveOuterId", giveOuterId, value);
                giveOuterId = value;
            }
        }
        

        /// <summary>
        /// 创建时间
        /// </summary>
        private DateTime createdTime;
        public DateTime CreatedTime
        {
            get { return createdTime; }
            set
            {
                this.ToChanged("createdTime", createdTime, value);
                createdTime = value;
            }
        }

        /// <summary>
        /// The list starts out empty instead of null, so Clone and SetHeadInfoByDetails can loop
        /// over it without checking. The getter returns this same list, so adding lines through it
        /// changes the voucher without any ToChanged call.
        /// </summary>
        private IList<WagesSettleVoucherDetailDTO> details = new List<WagesSettleVoucherDetailDTO>();
        /// <summary>
        /// 明细
        /// </summary>
		public IList<WagesSettleVoucherDetailDTO> Details
        {
            get
            {
                return details;
            }
            set
            {
                // Assigning null is silently ignored: the current list stays in place and no
                // change is recorded.
                if (value == null)
                {
                    return;
                }
                // The old and new list references are recorded. If the caller passes back the same
                // list, both arguments are the same object.
                this.ToChanged("details", details, value);
                this.details = value;
            }
        }
        
        /// <summary>
        /// 是否自动生成
        /// </summary>
        private bool isAuto;
        public bool IsAuto
        {
            get { return isAuto; }
            set
            {
                this.ToChanged("isAuto", isAuto, value);
                isAuto = value;
            }
        }

        /// <summary>
        /// 单据Id
        /// </summary>
        private string docId;
        public string DocId
        {
            get { return docId; }
            set
            {
                this.ToChanged("docId", docId, value);
                docId = value;
            }
        }

        /// <summary>
        /// 打印次数
        /// </summary>
        private int printCount;
        /// <summary>
        /// A plain counter with no bounds check. Each assignment is recorded, including one that
        /// sets the same value again.
        /// </summary>
        public int PrintCount
        {
            get { return printCount; }
            set
            {
                this.ToChanged("printCount", printCount, value);
                printCount = value;
            }
        }

        /// <summary>
        /// 调出标记
        /// </summary>
        private bool isCarriedForwardOut;
        /// <summary>
        /// The out and in flags below are independent bools, and nothing in this class stops both
        /// from being true.
        /// </summary>
        public bool IsCarriedForwardOut
        {
            get { return isCarriedForwardOut; }
            set
            {
                this.ToChanged("isCarriedForwardOut", isCarriedForwardOut, value);
                isCarriedForwardOut = value;
            }
        }

        /// <summary>
        /// 调入标记
        /// </summary>
        private bool isCarriedForwardIn;
        public bool IsCarriedForwardIn
        {
            get { return isCarriedForwardIn; }
            set
            {
                this.ToChanged("isCarriedForwardIn", isCarriedForwardIn, value);
                isCarriedForwardIn = value;
            }
        }

        /// <summary>
        /// 重设编码
        /// </summary>
        private bool isModifiedCode;
        public bool IsModifiedCode
        {
            get { return isModifiedCode; }
            set
            {
                this.ToChanged("isModifiedCode", isModifiedCode, value);
                isModifiedCode = value;
            }
        }

        /// <summary>
        /// 是否重新计算
        /// </summary>
        private bool isReCaculate;
        public bool IsReCaculate
        {
            get { return isReCaculate; }
            set
            {
                this.ToChanged("isReCaculate", isReCaculate, value);
                isReCaculate = value;
            }
        }

        /// <summary>
        /// 项目ID
        /// </summary>
        private object idProject;
        /// <summary>
        /// SetHeadInfoByDetails overwrites this and Project from the detail lines, so values set by
        /// hand do not survive that call.
        /// </summary>
        public object IdProject
        {
            get
            {
                return idProject;
            }
            set
            {
                this.ToChanged("idProject", idProject, value);
                idProject = value;
            }
        }

        /// <summary>
        /// 项目
        /// </summary>
        private ProjectDTO project;
        public ProjectDTO Project
        {
            get { return project; }
            set
            {
                this.ToChanged("project", project, value);
                this.project = value;
            }
        }

        #endregion

        /// <summary>
        /// 复制
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // The copy is filled mostly by writing its private fields directly, which skips the
            // setters and their ToChanged calls.
            WagesSettleVoucherDTO ret = new WagesSettleVoucherDTO();

            //关闭存储信息
            ret.RecordChange = false;
            // ID, Code and Ts come from the base class and are assigned through its members.
            ret.ID = ID;
            ret.Code = Code;
            ret.sysCode = sysCode;
            ret.Ts = Ts;
            // EnumItem values, ids and strings are assigned as they are, not cloned, so the copy
            // and the source share those objects.
            ret.wagesPeriod = wagesPeriod;
            ret.wagesPeriodNew = wagesPeriodNew;
            ret.wagesYear = wagesYear;
            ret.wagesMonth = wagesMonth;
            ret.voucherDate = voucherDate;
            ret.wagesDate = wagesDate;
            ret.shouldGiveOutTotal = shouldGiveOutTotal;
            ret.actualGiveOutTotal = actualGiveOutTotal;
            ret.idProject = idProject;
            // The project is cloned only when one is set. Otherwise the copy's field stays at its
            // default of null.
            if (project != null)
            {
                ret.project = (ProjectDTO)project.Clone();
            }
            ret.idGiveOutAccount = idGiveOutAccount;
            ret.giveOutDate = giveOutDate;
            ret.isGiveOut = isGiveOut;
            ret.giveOuter = giveOuter;
            ret.giveOuterId = giveOuterId;
            ret.memo = memo;
            ret.voucherStatement = voucherStatement;
            ret.voucherState = voucherState;
            ret.madeDate = madeDate;
            ret.maker = maker;
            ret.makerId = makerId;
            ret.reviser = reviser;
            ret.reviserId = reviserId;
            ret.idHandler = idHandler;
            ret.idMarketingOrgan = idMarketingOrgan;
            ret.auditedDate = auditedDate;
            ret.auditor = auditor;
            ret.auditorId = auditorId;
            ret.createdTime = createdTime;
            ret.isAuto = isAuto;
            ret.docId = docId;
            ret.printCount = printCount;
            ret.isModifiedCode = isModifiedCode;
            ret.isReCaculate = isReCaculate;
            ret.isCarriedForwardOut = isCarriedForwardOut;
            ret.isCarriedForwardIn = isCarriedForwardIn;
            ret.idWagesType = idWagesType;

            // The copy's details field starts as its own empty list, and each source line is
            // cloned into it in order. Editing the copy's lines therefore leaves the source's
            // lines unchanged.
            foreach (WagesSettleVoucherDetailDTO dto in this.details)
            {
                ret.details.Add((WagesSettleVoucherDetailDTO)dto.Clone());
            }

            // Each related DTO is cloned only when present, and a missing one stays null on the
            // copy. The id beside it is copied either way, so the id can be set while its DTO is
            // null.
            if (wagesType != null)
            {
                ret.wagesType = (WageClassDTO)this.wagesType.Clone();
            }
            if (this.giveOutAccount != null)
            {
                ret.giveOutAccount = (Ufida.T.AA.DTO.BankAccountDTO)this.giveOutAccount.Clone();
            }
             if (this.handler != null)
            {
                ret.handler = (Ufida.T.AA.DTO.PersonDTO)this.handler.Clone();
            }
            if (this.marketingOrgan != null)
            {
                ret.marketingOrgan = (Ufida.T.AA.DTO.MarketingOrganDTO)this.marketingOrgan.Clone();
            }

            //复制动态属性
            ret.ChangedProperty.AddRange(this.ChangedProperty);

            // Keys are copied first, and the loop then appends values in the same order, so the
            // value at each index still belongs to the key at that index.
            ret.DynamicPropertyKeys.AddRange(this.DynamicPropertyKeys);
            foreach (object value in this.DynamicPropertyValues)
            {
                // Values that implement ICloneable get their own copy, and all others are shared.
                // A string is ICloneable, but its Clone returns the same instance.
                if (value is ICloneable)
                {
                    ret.DynamicPropertyValues.Add(((ICloneable)value).Clone());
                }
                else
                {
                    ret.DynamicPropertyValues.Add(value);
                }
            }

            //启用存储信息
            ret.RecordChange = base.RecordChange;
            // Recording on the copy is now back to this object's setting, and its changed-property
            // list holds only the entries copied from the source.
            return ret;
        }

        /// <summary>
        /// Rebuilds the header project from the detail lines. The header gets a project DTO if all
        /// lines hold the same project by ID; failing that, a bare project id if all lines hold the
        /// same id by its text; otherwise no project at all. With no detail lines, both stay
        /// cleared.
        /// </summary>
        public void SetHeadInfoByDetails()
        {
            // Project is cleared through its setter, which records the change, while idProject is
            // cleared on the field, so that clearing is not passed to ToChanged.
            this.Project = null;
            this.idProject = null;
            // Two separate trackers are used, one fed each line's Project and one fed each line's
            // IdProject, so a line without a Project DTO but with an id still counts for the id
            // check.
            WagesSettleVoucherDTO.HeadInfo projectHeadInfo = new WagesSettleVoucherDTO.HeadInfo();
            WagesSettleVoucherDTO.HeadInfo idProjectHeadInfo = new WagesSettleVoucherDTO.HeadInfo();
            // Example with three lines whose IdProject values are 5, 5 and 7: the tracker keeps 5
            // after the first two calls, then the 7 clears it. After the loop HeadData is null,
            // and the header keeps no project.
            foreach (WagesSettleVoucherDetailDTO detail in details)
            {
                projectHeadInfo.SetDetailInfo(detail.Project);
                idProjectHeadInfo.SetDetailInfo(detail.IdProject);
            }
            // The DTO result takes priority. When it is used, IdProject comes from that DTO's ID,
            // not from the id tracker, and the method returns before the second check.
            if (projectHeadInfo.HeadData != null)
            {
                this.Project = projectHeadInfo.HeadData as ProjectDTO;
                // IdProject is set through its setter here, so unlike the clearing above this
                // assignment is recorded.
                this.IdProject = this.Project.ID;
                return;
            }
            // Reached only when the lines do not share one project DTO. A shared id is then used
            // on its own, and Project stays null.
            if (idProjectHeadInfo.HeadData != null)
            {
                this.IdProject = idProjectHeadInfo.HeadData;
            }
        }


		/// <summary>
		/// Tracks whether one value is shared by every item passed to SetDetailInfo. HeadData holds
		/// that value while all items agree and becomes null for good once they differ or one is
		/// missing.
		/// </summary>
		public class HeadInfo
        {
            /// <summary>
            /// Null both before the first item and after tracking has stopped. A caller cannot tell
            /// these two states apart from HeadData alone.
            /// </summary>
            private object headData;

            public object HeadData
            {
                get { return headData; }
                set { headData = value; }
            }

            /// <summary>
            /// Starts true and only ever turns false. Once false, later calls change nothing, so a
            /// match after a mismatch does not bring the value back.
            /// </summary>
            private bool headFlag = true;

            /// <summary>
            /// The caller passes one value per detail line, in line order, then reads HeadData
            /// after the last call.
            /// </summary>
            public void SetDetailInfo(object obj)
            {
                // Null, or a value whose text is empty, stops the tracking. Whatever HeadData
                // already holds is dropped, since the lines no longer all share it.
                if (obj == null || string.IsNullOrEmpty(obj.ToString()))
                {
                    headFlag = false;
                    headData = null;
                }
                // Placed after the null check, so a missing value both clears HeadData and stops
                // all later calls.
                if (!headFlag)
                {
                    return;
                }
                // The first non-empty value becomes the candidate that each later value is
                // compared against.
                if (headData == null)
                {
                    headData = obj;
                }
                else
                {
                    // DTOs are compared by their IDs' text, so two separate instances with the
                    // same ID count as equal. Any other value is compared by its own text, so the
                    // int 5 and the string "5" match.
                    if (obj is Ufida.T.EAP.Domains.DTO)
                    {
                        Ufida.T.EAP.Domains.DTO oldDTO = headData as Ufida.T.EAP.Domains.DTO;
                        Ufida.T.EAP.Domains.DTO newDTO = obj as Ufida.T.EAP.Domains.DTO;

                        // A differing ID ends the tracking at once and returns, so no later line
                        // can restore a header value.
                        if (oldDTO.ID.ToString() != newDTO.ID.ToString())
                        {
                            headFlag = false;
                            headData = null;
                            return;
                        }
                    }
                    else if (headData.ToString() != obj.ToString())
                    {
                        // Texts that differ clear the candidate and set the flag to false, which
                        // makes every later call return early.
                        headFlag = false;
                        headData = null;
                    }
                }
            }
        }
    }
}
