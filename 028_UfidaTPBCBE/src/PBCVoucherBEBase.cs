/*
 * Abstract base for piece-wage settlement voucher business entities, generic over a header DTO, a
 * detail row DTO and a sub-detail row DTO. Header defaults are filled in OnSetDefaultValue. Create
 * and update hooks validate and call the subclass's SetVoucherDefaultInfo before the base step
 * runs. After create, update and delete, SCMVoucherCode maintains the voucher code. Single-voucher
 * lookups load through NewDTOPersister or the base template and then pass the result to
 * SyncReferenceInstance.SyncReferenceProperty. Subclasses must assign VoucherTypeCode and override
 * Module, because both getters throw otherwise.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Domains;
using Ufida.T.PBC.DTO;
using Ufida.T.SCM.Base;
using Ufida.T.SM.PeriodSetting;
using Ufida.T.SM.PeriodSetting.DTO;
using Ufida.T.BAP.BusinessApplication.Voucher;
using Ufida.T.BAP.BusinessApplication.DataAuth;

namespace Ufida.T.PBC.BE
{
    using DTO = Ufida.T.EAP.Domains.DTO;

    /// <summary>
    ///计件工资BE基类
    /// </summary>
    public abstract class PBCVoucherBEBase<Dto, detailDto, sunDetailDto> : BusinessVoucherTemplate<Dto>
        where Dto : PieceWageSettleDTO, new()
        where detailDto : PieceWageSettleDetailDTO, new()
        where sunDetailDto : DTO, new()
    {
        /// <summary>
        /// 单据表体字段名
        /// </summary>
        private string _detailsFieldName;
        /// <summary>
        /// 单据子表体字段名
        /// </summary>
        private string _sunDetailsFieldName;

        /// <summary>
        /// Backing field for VoucherTypeCode; it stays empty until a subclass or caller assigns it,
        /// and reading the property while it is empty throws.
        /// </summary>
        private string _voucherTypeCode;

        #region properties
        /// <summary>
        /// 引用同步接口
        /// </summary>
        public abstract ISyncReference SyncReferenceInstance { get; }

        /// <summary>
        /// 设置单据默认信息接口
        /// </summary>
        public abstract void SetVoucherDefaultInfo();

        /// <summary>
        /// OnSetDefaultValue reads this; returning null leaves the wage period, year and month
        /// cleared on new vouchers.
        /// </summary>
        public abstract PeriodDTO ThisSysInfoStartPeriod();
        /// <summary>
        /// 表体字段名
        /// </summary>
        public virtual string DetailsFieldName
        {
            get
            {
                // Null or empty falls back to "Details", so assigning an empty string restores the
                // default on the next read; Validate and OnUpdating use this name to pull the
                // detail rows off the header DTO.
                if (string.IsNullOrEmpty(this._detailsFieldName))
                {
                    this._detailsFieldName = "Details";
                }
                return this._detailsFieldName;
            }
            set
            {
                this._detailsFieldName = value;
            }
        }

        /// <summary>
        /// 子表体字段名
        /// </summary>
        public virtual string SunDetailsFieldName
        {
            get
            {
                // Null or empty falls back to "DataDetails", the same lazy-default pattern as
                // DetailsFieldName.
                if (string.IsNullOrEmpty(this._sunDetailsFieldName))
                {
                    this._sunDetailsFieldName = "DataDetails";
                }
                return this._sunDetailsFieldName;
            }
            set
            {
                this._sunDetailsFieldName = value;
            }
        }

        public override string VoucherTypeCode
        {
            get
            {
                // GetInstance, the voucher-code hooks and the data-auth SQL methods all read this,
                // so it must be assigned before any of them runs.
                if(string.IsNullOrEmpty(_voucherTypeCode))
                {
                    throw new Exception("BP子类必须重写属性 VoucherTypeCode");
                    
                    
                }
                return _voucherTypeCode;
            }
            set
            {
                _voucherTypeCode = value;
            }
        }

        public override string Module
        {
            get
            {
                // Unconditional throw: without an override, GetDataAuthSql and
                // GetDetailDataAuthSql cannot run, because both pass Module to DataAuthSqlBuilder.
                throw new Exception("BP子类必须重写属性 Module");
            }
        }

        #region BE方法重写
        /// <summary>
        /// 创建DTO
        /// </summary>
        public override Dto GetInstance(object args)
        {
            // Stores the new instance as the template's current DTO and stamps the voucher type
            // code on it, so VoucherTypeCode must already be set.
            DTO = base.GetInstance(args);
            ( (PieceWageSettleDTO) DTO).VoucherTypeCode =VoucherTypeCode;
            return DTO;
        }

        /// <summary>
        /// 设置字段默认值
        /// </summary>
        protected override void OnSetDefaultValue()
        {
            //来源
            (DTO).DataSource = PBCEnumItemHelper.Enum_DataSource_17;

            //单据状态：保存
            (DTO).VoucherState = PBCEnumItemHelper.Enum_VoucherState_00;

            //是否已发放
            (DTO).IsGiveOut = PBCEnumItemHelper.Enum_PW_IsGiveOut_01;

            //计件类型
            (DTO).PieceType = PBCEnumItemHelper.Enum_WL_PieceType_01;

            //取得启用会计期间
            PeriodDTO sysInfoStartPeriodDto = ThisSysInfoStartPeriod();
            // A positive Compare means the start period begins after the login date, and then no
            // wage period applies. Otherwise the period for the login year and month is looked up,
            // and its Code is read as four year digits followed by two month digits. For example,
            // a Code beginning with a year then "07" gives WagesMonth 7. A Code shorter than six
            // characters or non-numeric there makes Substring or int.Parse throw.
            if (sysInfoStartPeriodDto == null || DateTime.Compare(sysInfoStartPeriodDto.BeginDate, UserInfo.LoginDate) > 0)
            {
                (DTO).WagesPeriodNew = null;
                (DTO).WagesYear = 0;
                (DTO).WagesMonth = 0;
            }
            else
            {
                (DTO).WagesPeriodNew = PBCCommon.GetWagePeriodByYM(UserInfo.LoginDate.Year,UserInfo.LoginDate.Month);
                (DTO).WagesYear = int.Parse((DTO).WagesPeriodNew.Code.Substring(0,4));
                (DTO).WagesMonth = int.Parse((DTO).WagesPeriodNew.Code.Substring(4, 2));
            }
            // The base default logic runs only after the piece-wage header fields above are
            // assigned.
            base.OnSetDefaultValue();
        }

        /// <summary>
        /// 新建单据前
        /// </summary>
        protected override void OnCreating()
        {
            //验证非空，必须放在此方法内，否则异步新增数据时对表体的非空校验无法校验列有值，行明细为空的情况。
            Validate();

            //设置单据默认信息
            SetVoucherDefaultInfo();

            // Validation and subclass defaults run before the base creating step, so the base step
            // sees the adjusted DTO.
            base.OnCreating();
        }

        /// <summary>
        /// 保存单据前方法
        /// </summary>
        protected override void OnUpdating()
        {
            // 验证非空，必须放在此方法内，否则异步更新数据时对表体的非空校验无法校验列有值，行明细为空的情况。
            Validate();

            //设置单据默认信息
            SetVoucherDefaultInfo();

            // Rows are fetched by DetailsFieldName; when no list comes back, the loop is skipped
            // and IsReCaculate keeps its current value.
            List<detailDto> detailsList = PBCCommon.GetDetailsList<List<detailDto>>(this.DTO, this.DetailsFieldName);
            if (detailsList != null)
            {
                for (var i = 0; i < detailsList.Count; i++)
                {
                    // The first row that is Unchanged, Added or Deleted clears IsReCaculate and
                    // stops the scan. For example, rows [Modified, Added] clear it at the second
                    // row. A list whose rows are all Modified leaves the flag untouched, as does
                    // an empty list.
                    if (detailsList[i].Status == DTOStatus.Unchanged || detailsList[i].Status == DTOStatus.Added ||
                        detailsList[i].Status == DTOStatus.Deleted)
                    {
                        //表体列有值
                        (DTO).IsReCaculate = false;
                        break;
                    }
                }
            }

            // The base update step runs after the recalculation flag is settled.
            base.OnUpdating();
        }

        /// <summary>
        /// 删除单据前
        /// </summary>
        protected override void OnDeleting()
        {
            base.OnDeleting();
        }

        /// <summary>
        /// 新增单据后
        /// </summary>
        protected override void OnCreated()
        {
            base.OnCreated();

            // The voucher code is set only after the base create step, so it applies to the saved
            // DTO.
            SCMVoucherCode.SetVoucherCodeForCreate(this.VoucherTypeCode, (DTO)DTO);
        }

        /// <summary>
        /// 修改单据后
        /// </summary>
        protected override void OnUpdated()
        {
            base.OnUpdated();

            // Voucher-code bookkeeping for updates runs after the base update step.
            SCMVoucherCode.SetVoucherCodeForUpdate(this.VoucherTypeCode, (DTO)DTO);
        }

        /// <summary>
        /// 删除单据后
        /// </summary>
        protected override void OnDeleted()
        {
            base.OnDeleted();

            // Voucher-code bookkeeping for deletes runs after the base delete step, keyed by
            // VoucherTypeCode.
            SCMVoucherCode.SetVoucherCodeForDelete(this.VoucherTypeCode, (DTO)DTO);
        }

        /// <summary>
        /// 审核单据前
        /// </summary>
        protected override void OnAuditting()
        {
            base.OnAuditting();
        }

        /// <summary>
        /// 弃审单据前
        /// </summary>
        protected override void OnUnauditting()
        {
            base.OnUnauditting();
        }
        #endregion

        #region
        protected override void Validate()
        {
            base.Validate();

            // After the base checks, the detail rows get the inventory free-item check. OnCreating
            // and OnUpdating call this method, and a missing detail list skips the check.
            List<detailDto> detailDtoList = PBCCommon.GetDetailsList<List<detailDto>>((DTO)this.DTO, this.DetailsFieldName);
            if (detailDtoList != null)
            {
                SCMValidate.ValidateInventoryFreeItem(detailDtoList);
            }
        }

        #endregion
        #endregion

        #region BP方法实现
        /// <summary>
        /// 主类FindById方法
        /// </summary>
        public virtual Dto FindById(object id, bool includeAssociation)
        {
            OqlCommand oqlCommand = new OqlCommand();
            oqlCommand.IncludeAssociation = includeAssociation;

            oqlCommand.StandardLevel = 2;//2代表查询DTO的全部属性，包括懒加载的属性

            // The fresh Dto instance only tells the persister which entity to search; the returned
            // object is cast back to Dto.
            Dto dto = (Dto)new NewDTOPersister().SearchByID(new Dto(), id, oqlCommand);//通过懒加载机制提高使用的性能
            return dto;
        }

        public virtual Dto FindByIdWithOutSyncVoucherProperty(object id)
        {
            Dto voucher = FindById(id, false);
            // Unlike FindById(object), this sets SyncVoucherReferenceProperty to false on the
            // loaded voucher before reference syncing.
            voucher.SetFieldValue("SyncVoucherReferenceProperty", false);
            // A null old DTO and the default witDetail of true are passed, the same as the other
            // lookups.
            SyncReferenceInstance.SyncReferenceProperty(voucher, null);
            return voucher;
        }
        /// <summary>
        /// 主类FindById方法，重写FindById
        /// </summary>
        public override Dto FindById(object id)
        {
            // Associations are not loaded here; reference properties are filled afterwards through
            // SyncReferenceInstance.
            Dto voucher = FindById(id, false);
            SyncReferenceInstance.SyncReferenceProperty(voucher, null);
            return voucher;
        }

        public override int FindCurrentIndex(Dto dto, string whereOql, out int totalCount)
        {
            // Passes straight through to the base, with no reference syncing, because only an
            // index and count are returned.
            int currentIndex = base.FindCurrentIndex(dto, whereOql, out totalCount);
            return currentIndex;
        }
        public override Dto FindPrevious(out int totalCount, Dto dto, out int currentIndex, string whereOql, int standandLevel)
        {
            Dto voucher = base.FindPrevious(out totalCount, dto, out currentIndex, whereOql, standandLevel);
            // Navigation results get the same reference-property sync as FindById, so every
            // single-voucher read path fills them consistently.
            SyncReferenceInstance.SyncReferenceProperty(voucher, null);
            return voucher;
        }
        public override Dto FindNext(out int totalCount, Dto dto, out int currentIndex, string whereOql, int standandLevel)
        {
            Dto voucher = base.FindNext(out totalCount, dto, out currentIndex, whereOql, standandLevel);
            SyncReferenceInstance.SyncReferenceProperty(voucher, null);

            return voucher;
        }
        public override Dto FindFirst(out int totalCount, Dto dto, string whereOql, int standandLevel)
        {
            Dto voucher = base.FindFirst(out totalCount, dto, whereOql, standandLevel);
            SyncReferenceInstance.SyncReferenceProperty(voucher, null);
            return voucher;
        }
        public override Dto FindLast(out int totalCount, Dto dto, string whereOql, int standandLevel)
        {
            Dto voucher = base.FindLast(out totalCount, dto, whereOql, standandLevel);
            SyncReferenceInstance.SyncReferenceProperty(voucher, null);
            return voucher;
        }
        public override UFTable FindTable(string selectedFields, string whereOql)
        {
            return base.FindTable(selectedFields, whereOql);
        }

        /// <summary>
        /// 按分页查询表体数据
        /// </summary>
        public virtual UFTable FindDetailPage(out int totalCount, out int totalPage, string whereOql, int currentPage, int pageSize)
        {
            UFTable resultValue;
            OqlCommand oqlCommand = new OqlCommand();
            //strOql表示查询语句，不含select from,表示whereoql
            oqlCommand.WhereOql = whereOql;

            // The detail DTO instance picks the entity; whereOql is the only condition, with no
            // select list.
            resultValue = new NewDTOPersister().SearchTablePage(out totalCount, out totalPage, currentPage, pageSize, new detailDto(), oqlCommand);

            // Totals are taken from the result's paging info and reset to 0 when the result or its
            // PagePara is null, so callers never see values left over from the persister.
            if (resultValue != null && resultValue.PagePara != null)
            {
                totalCount = resultValue.PagePara.TotalCount;
                totalPage = resultValue.PagePara.TotalPageNum;
            }
            else
            {
                totalCount = 0;
                totalPage = 0;
            }

            return resultValue;
        }

        /// <summary>
        /// 获取表体表上的全部数据
        /// </summary>
        public virtual UFTable FindDetailTable(string fields, string whereOql)
        {
            OqlCommand oqlCommand = new OqlCommand();
            oqlCommand.WhereOql = whereOql;
            // fields goes in as the select clause, and IncludeAssociation is false, so only the
            // detail table itself is queried.
            oqlCommand.SelectOql = fields;
            oqlCommand.IncludeAssociation = false;
            return new NewDTOPersister().SearchTable(new detailDto(), oqlCommand);
        }

        /// <summary>
        /// 按分页查询子体表体数据
        /// </summary>
        public virtual UFTable FindSunDetailPage(out int totalCount, out int totalPage, string whereOql, int currentPage, int pageSize)
        {
            UFTable resultValue;
            OqlCommand oqlCommand = new OqlCommand();
            //strOql表示查询语句，不含select from,表示whereoql
            oqlCommand.WhereOql = whereOql;

            // Same paging flow as FindDetailPage, but over the sub-detail entity.
            resultValue = new NewDTOPersister().SearchTablePage(out totalCount, out totalPage, currentPage, pageSize, new sunDetailDto(), oqlCommand);

            if (resultValue != null && resultValue.PagePara != null)
            {
                totalCount = resultValue.PagePara.TotalCount;
                totalPage = resultValue.PagePara.TotalPageNum;
            }
            else
            {
                totalCount = 0;
                totalPage = 0;
            }

            return resultValue;
        }

        /// <summary>
        /// 获取子体表体表上的全部数据
        /// </summary>
        public virtual UFTable FindSunDetailTable(string fields, string whereOql)
        {
            OqlCommand oqlCommand = new OqlCommand();
            oqlCommand.WhereOql = whereOql;
            oqlCommand.SelectOql = fields;
            oqlCommand.IncludeAssociation = false;
            // Unpaged counterpart of FindSunDetailPage, returning the selected fields for every
            // matching sub-detail row.
            return new NewDTOPersister().SearchTable(new sunDetailDto(), oqlCommand);
        }


        /// <summary>
        /// 获取子表DTO
        /// </summary>
        public virtual sunDetailDto FindSunDetailDtoById(object id)
        {
            OqlCommand oqlCommand = new OqlCommand();
            // Level 1 here, against level 2 in FindById; the "as" cast yields null if the
            // persister returns something other than sunDetailDto.
            oqlCommand.StandardLevel = 1;
            oqlCommand.IncludeAssociation = false;
            sunDetailDto dtoSunDetail = new NewDTOPersister().SearchByID(new sunDetailDto(), id, oqlCommand) as sunDetailDto;
            return dtoSunDetail;
        }

        public virtual string GetDataAuthSql()
        {
            // Builds the data-permission SQL for the "findPage" operation of this module and
            // voucher type.
            return new DataAuthSqlBuilder().GetDataAuthSql(Module, VoucherTypeCode, "findPage");
        }

        public virtual string GetDetailDataAuthSql()
        {
            // Same as GetDataAuthSql but for the "FindDetail" operation, used for detail queries.
            return new DataAuthSqlBuilder().GetDataAuthSql(Module, VoucherTypeCode, "FindDetail");
        }
        #endregion
    }
}
