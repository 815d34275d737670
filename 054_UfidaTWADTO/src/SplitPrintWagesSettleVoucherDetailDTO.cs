using System;
using Ufida.T.EAP.Domains;
using System.Collections.Generic;
using System.Xml.Serialization;
using Ufida.T.WA.DTO;
using Ufida.T.AA.DTO;

namespace Ufida.T.WA.DTO
{
	/// <summary> 薪资单拆分打印明细DTO 对象
	///
	/// </summary>
	[Serializable]
	public class SplitPrintWagesSettleVoucherDetailDTO : Ufida.T.EAP.Domains.DTO
	{
		/// <summary>
		/// 复制当前对象。
		/// </summary>
		/// <returns>当前对象的副本。</returns>
		public override object Clone()
		{
			// Cloning copies backing fields directly rather than going through the property
			// setters, so no ToChanged call fires while the copy is being filled.
			SplitPrintWagesSettleVoucherDetailDTO cloneResult = new SplitPrintWagesSettleVoucherDetailDTO();
			// Change recording is switched off on the new object until every value is in place,
			// and restored from the source at the end. Any step added between here and the last
			// line should leave this order alone.
			cloneResult.RecordChange = false;
			cloneResult.ID = this.ID;
			cloneResult.Code = this.Code;
			cloneResult.Ts = this.Ts; 
			// The referenced voucher id is copied by value of the reference; for a boxed id this
			// shares the same object with the source.
			cloneResult.idSplitPrintWagesSettleVoucherDTO = this.idSplitPrintWagesSettleVoucherDTO;
			cloneResult.isAllYearTaxThreshold = this.isAllYearTaxThreshold;
			cloneResult.taxCount = this.taxCount;
			cloneResult.idPerson = this.idPerson;
			cloneResult.iddepartment = this.iddepartment;
			cloneResult.idProject = this.idProject;
			// The project object is deep-cloned when present, and a null project stays null, so
			// the copy never shares a ProjectDTO instance with the source.
			if (this.project != null)
				cloneResult.project = (ProjectDTO)this.project.Clone();
			// Position, title, employee category and period are EnumItem references copied as is,
			// so source and clone point at the same EnumItem objects.
			cloneResult.position = this.position;
			cloneResult.positionTitle = this.positionTitle;
			cloneResult.employeeCategory = this.employeeCategory;
			cloneResult.wagesPeriodNew = this.wagesPeriodNew;
			cloneResult.personCode = this.personCode;
			cloneResult.personName = this.personName;
			// The 42 wage item amounts are nullable decimals, which are value types, so each is
			// copied independently. A null amount stays null rather than becoming zero.
			cloneResult.wI_1 = this.wI_1;
			cloneResult.wI_2 = this.wI_2;
			cloneResult.wI_3 = this.wI_3;
			cloneResult.wI_4 = this.wI_4;
			cloneResult.wI_5 = this.wI_5;
			cloneResult.wI_6 = this.wI_6;
			cloneResult.wI_7 = this.wI_7;
			cloneResult.wI_8 = this.wI_8;
			cloneResult.wI_9 = this.wI_9;
			cloneResult.wI_10 = this.wI_10;
			cloneResult.wI_11 = this.wI_11;
			cloneResult.wI_12 = this.wI_12;
			cloneResult.wI_13 = this.wI_13;
			cloneResult.wI_14 = this.wI_14;
			cloneResult.wI_15 = this.wI_15;
			cloneResult.wI_16 = this.wI_16;
			cloneResult.wI_17 = this.wI_17;
			cloneResult.wI_18 = this.wI_18;
			cloneResult.wI_19 = this.wI_19;
			cloneResult.wI_20 = this.wI_20;
			cloneResult.wI_21 = this.wI_21;
			cloneResult.wI_22 = this.wI_22;
			cloneResult.wI_23 = this.wI_23;
			cloneResult.wI_24 = this.wI_24;
			cloneResult.wI_25 = this.wI_25;
			cloneResult.wI_26 = this.wI_26;
			cloneResult.wI_27 = this.wI_27;
			cloneResult.wI_28 = this.wI_28;
			cloneResult.wI_29 = this.wI_29;
			cloneResult.wI_30 = this.wI_30;
			cloneResult.wI_31 = this.wI_31;
			cloneResult.wI_32 = this.wI_32;
			cloneResult.wI_33 = this.wI_33;
			cloneResult.wI_34 = this.wI_34;
			cloneResult.wI_35 = this.wI_35;
			cloneResult.wI_36 = this.wI_36;
			cloneResult.wI_37 = this.wI_37;
			cloneResult.wI_38 = this.wI_38;
			cloneResult.wI_39 = this.wI_39;
			cloneResult.wI_40 = this.wI_40;
			cloneResult.wI_41 = this.wI_41;
			cloneResult.wI_42 = this.wI_42;
            // The parent voucher, person and department are deep-cloned only when set, matching
            // the project handling above; a null reference is left null on the clone.
            if (this.SplitPrintWagesSettleVoucher != null)
                cloneResult.SplitPrintWagesSettleVoucher = (SplitPrintWagesSettleVoucherDTO)this.SplitPrintWagesSettleVoucher.Clone();
            if (this.person != null)
                cloneResult.person = (PersonDTO)this.person.Clone();
            if (this.department != null)
                cloneResult.department = (DepartmentDTO)this.department.Clone();
			// The clone takes over the source's list of changed property names as is, so it
			// reports the same pending changes as the source even though its own fields were set
			// silently.
			cloneResult.ChangedProperty.AddRange(this.ChangedProperty);
			// Keys are appended first and values after in the same order, keeping the two dynamic
			// lists aligned by position; reordering either loop would pair keys with the wrong
			// values.
			cloneResult.DynamicPropertyKeys.AddRange(this.DynamicPropertyKeys);
			foreach (object dynamicProperyValue in this.DynamicPropertyValues)
			{
				// Dynamic values that implement ICloneable get their own copy. Every other value,
				// including boxed value types and null, is added as the same reference.
				if (dynamicProperyValue is ICloneable)
					cloneResult.DynamicPropertyValues.Add(((ICloneable)dynamicProperyValue).Clone());
				else
					cloneResult.DynamicPropertyValues.Add(dynamicProperyValue);
			}
			// Restoring the source's flag last means a clone of a tracking object starts tracking
			// only after all copied values are in place.
			cloneResult.RecordChange = this.RecordChange;
			return cloneResult;
		}
		/// <summary>
		/// 默认构造
		/// </summary>
		public SplitPrintWagesSettleVoucherDetailDTO()
		{
			// Set in the constructor so the flag is already on before any property is assigned and
			// any ToChanged call runs.
			RecordDynamicNullValue = true;
		}

		/// <summary> 被拆分打印的薪资结算单ID
		///
		/// 不允许为空
		/// </summary>
		private object idSplitPrintWagesSettleVoucherDTO;
		/// <returns> 被拆分打印的薪资结算单ID
		///
		/// 不允许为空
		/// </returns>
		/// <summary>被拆分打印的薪资结算单ID
		///
		/// 不允许为空
		/// </summary>
		public object IdSplitPrintWagesSettleVoucherDTO
		{
			get { return idSplitPrintWagesSettleVoucherDTO; }
			set {
				// The old value is passed to ToChanged before the field is overwritten, so the
				// change record can see both old and new values; swapping these two lines would
				// pass the new value twice.
				ToChanged("idSplitPrintWagesSettleVoucherDTO", this.idSplitPrintWagesSettleVoucherDTO, value); 
				this.idSplitPrintWagesSettleVoucherDTO = value; 
			}
		}

		/// <summary> 是否全年预扣预缴计算
		///
		/// 不允许为空 默认为false
		/// </summary>
		private bool isAllYearTaxThreshold;
		/// <returns> 是否全年预扣预缴计算
		///
		/// 不允许为空 默认为false
		/// </returns>
		/// <summary>是否全年预扣预缴计算
		///
		/// 不允许为空 默认为false
		/// </summary>
		public bool IsAllYearTaxThreshold
		{
			get { return isAllYearTaxThreshold; }
			set { 
				// A bool cannot be null, so a new object holds false here until a setter runs, in
				// line with the stated default.
				ToChanged("isAllYearTaxThreshold", this.isAllYearTaxThreshold, value);
				this.isAllYearTaxThreshold = value; 
			}
		}

		/// <summary> 前月数
		///
		/// 允许为空 
		/// </summary>
		private System.Nullable<int> taxCount;
		/// <returns> 前月数
		///
		/// 允许为空 
		/// </returns>
		/// <summary>前月数
		///
		/// 允许为空 
		/// </summary>
		public System.Nullable<int> TaxCount
		{
			get { return taxCount; }
			set { 
				// Null is allowed and distinct from zero; a caller that needs a count must handle
				// the missing case itself.
				ToChanged("taxCount", this.taxCount, value);
				this.taxCount = value; 
			}
		}

		/// <summary> 人员
		///
		/// 允许为空 
		/// </summary>
		private object idPerson;
		/// <returns> 人员
		///
		/// 允许为空 
		/// </returns>
		/// <summary>人员
		///
		/// 允许为空 
		/// </summary>
		public object IdPerson
		{
			get { return idPerson; }
			set {
				// The id is held as object, so any type can be stored and no type or null check
				// happens here; callers decide what an id looks like.
				ToChanged("idPerson", this.idPerson, value); 
				this.idPerson = value; 
			}
		}

		/// <summary> 部门
		///
		/// 允许为空 
		/// </summary>
		private object iddepartment;
		/// <returns> 部门
		///
		/// 允许为空 
		/// </returns>
		/// <summary>部门
		///
		/// 允许为空 
		/// </summary>
		public object Iddepartment
		{
			get { return iddepartment; }
			set {
				// The field name here is all lower case after "id", unlike idPerson and idProject,
				// and the string passed to ToChanged matches that spelling exactly.
				ToChanged("iddepartment", this.iddepartment, value); 
				this.iddepartment = value; 
			}
		}

		/// <summary> 项目
		///
		/// 允许为空 
		/// </summary>
		private object idProject;
		/// <returns> 项目
		///
		/// 允许为空 
		/// </returns>
		/// <summary>项目
		///
		/// 允许为空 
		/// </summary>
		public object IdProject
		{
			get { return idProject; }
			set {
				ToChanged("idProject", this.idProject, value); 
				this.idProject = value; 
			}
		}

		/// <summary> 职务
		///
		/// 允许为空 
		/// </summary>
		private Ufida.T.EAP.Domains.EnumItem position;
		/// <returns> 职务
		///
		/// 允许为空 
		/// </returns>
		/// <summary>职务
		///
		/// 允许为空 
		/// </summary>
		public Ufida.T.EAP.Domains.EnumItem Position
		{
			get { return position; }
			set { 
				// EnumItem values are stored by reference; changing members of the assigned
				// EnumItem later does not go through this setter and records no change.
				ToChanged("position",this.position, value);
				this.position = value; 
			}
		}

		/// <summary> 职称
		///
		/// 允许为空 
		/// </summary>
		private Ufida.T.EAP.Domains.EnumItem positionTitle;
		/// <returns> 职称
		///
		/// 允许为空 
		/// </returns>
		/// <summary>职称
		///
		/// 允许为空 
		/// </summary>
		public Ufida.T.EAP.Domains.EnumItem PositionTitle
		{
			get { return positionTitle; }
			set { 
				ToChanged("positionTitle",this.positionTitle, value);
				this.positionTitle = value; 
			}
		}

		/// <summary> 员工类型
		///
		/// 允许为空 
		/// </summary>
		private Ufida.T.EAP.Domains.EnumItem employeeCategory;
		/// <returns> 员工类型
		///
		/// 允许为空 
		/// </returns>
		/// <summary>员工类型
		///
		/// 允许为空 
		/// </summary>
		public Ufida.T.EAP.Domains.EnumItem EmployeeCategory
		{
			get { return employeeCategory; }
			set { 
				ToChanged("employeeCategory",this.employeeCategory, value);
				this.employeeCategory = value; 
			}
		}

		/// <summary> 期间
		///
		/// 允许为空 
		/// </summary>
		private Ufida.T.EAP.Domains.EnumItem wagesPeriodNew;
		/// <returns> 期间
		///
		/// 允许为空 
		/// </returns>
		/// <summary>期间
		///
		/// 允许为空 
		/// </summary>
		public Ufida.T.EAP.Domains.EnumItem WagesPeriodNew
		{
			get { return wagesPeriodNew; }
			set { 
				ToChanged("wagesPeriodNew",this.wagesPeriodNew, value);
				this.wagesPeriodNew = value; 
			}
		}

		/// <summary> 人员编码
		///
		/// 允许为空 
		/// </summary>
		private string personCode;
		/// <returns> 人员编码
		///
		/// 允许为空 
		/// </returns>
		/// <summary>人员编码
		///
		/// 允许为空 
		/// </summary>
		public string PersonCode
		{
			get { return personCode; }
			set { 
				// Person code and name are tracked through ToChanged like every other field, and
				// Clone copies both of them.
				ToChanged("personCode", this.personCode, value);
				this.personCode = value; 
			}
		}

		/// <summary> 人员名称
		///
		/// 允许为空 
		/// </summary>
		private string personName;
		/// <returns> 人员名称
		///
		/// 允许为空 
		/// </returns>
		/// <summary>人员名称
		///
		/// 允许为空 
		/// </summary>
		public string PersonName
		{
			get { return personName; }
			set { 
				ToChanged("personName", this.personName, value);
				this.personName = value; 
			}
		}

		/// <summary> 项目1
		///
		/// 允许为空 
		/// </summary>
		private System.Nullable<decimal> wI_1;
		/// <returns> 项目1
		///
		/// 允许为空 
		/// </returns>
		/// <summary>项目1
		///
		/// 允许为空 
		/// </summary>
		public System.Nullable<decimal> WI_1
		{
			get { return wI_1; }
			set { 
				// Every wage item setter records the change even when the new value equals the old
				// one, unless ToChanged itself filters equal values.
				ToChanged("wI_1",this.wI_1, value);
				this.wI_1 = value; 
			}
		}

		/// <summary> 项目2
		///
		/// 允许为空 
		/// </summary>
		private System.Nullable<decimal> wI_2;
		/// <returns> 项目2
		///
		/// 允许为空 
		/// </returns>
		/// <summary>项目2
		///
		/// 允许为空 
		/// </summary>
		public System.Nullable<decimal> WI_2
		{
			get { return wI_2; }
			set { 
				ToChanged("wI_2",this.wI_2, value);
				this.wI_2 = value; 
			}
		}

		/// <summary> 项目3
		///
		/// 允许为空 
		/// </summary>
		private System.Nullable<decimal> wI_3;
		/// <returns> 项目3
		///
		/// 允许为空 
		/// </returns>
		/// <summary>项目3
		///
		/// 允许为空 
		/// </summary>
		public System.Nullable<decimal> WI_3
		{
			get { return wI_3; }
			set { 
				ToChanged("wI_3",this.wI_3, value);
				this.wI_3 = value; 
			}
		}

		/// <summary> 项目4
		///
		/// 允许为空 
		/// </summary>
		private System.Nullable<decimal> wI_4;
		/// <returns> 项目4
		///
		/// 允许为空 
		/// </returns>
		/// <summary>项目4
		///
		/// 允许为空 
		/// </summary>
		public System.Nullable<decimal> WI_4
		{
			get { return wI_4; }
			set { 
				ToChanged("wI_4",this.wI_4, value);
				this.wI_4 = value; 
			}
		}

		/// <summary> 项目5
		///
		/// 允许为空 
		/// </summary>
		private System.Nullable<decimal> wI_5;
		/// <returns> 项目5
		///
		/// 允许为空 
		/// </returns>
		/// <summary>项目5
		///
		/// 允许为空 
		/// </summary>
		public System.Nullable<decimal> WI_5
		{
			get { return wI_5; }
			set { 
				ToChanged("wI_5",this.wI_5, value);
				this.wI_5 = value; 
			}
		}

		/// <summary> 项目6
		///
		/// 允许为空 
		/// </summary>
		private System.Nullable<decimal> wI_6;
		/// <returns> 项目6
		///
		/// 允许为空 
		/// </returns>
		/// <summary>项目6
		///
		/// 允许为空 
		/// </summary>
		public System.Nullable<decimal> WI_6
		{
			get { return wI_6; }
			set { 
				ToChanged("wI_6",this.wI_6, value);
				this.wI_6 = value; 
			}
		}

		/// <summary> 项目7
		///
		/// 允许为空 
		/// </summary>
		private System.Nullable<decimal> wI_7;
		/// <returns> 项目7
		///
		/// 允许为空 
		/// </returns>
		/// <summary>项目7
		///
		/// 允许为空 
		/// </summary>
		public System.Nullable<decimal> WI_7
		{
			get { return wI_7; }
			set { 
				ToChanged("wI_7",this.wI_7, value);
				this.wI_7 = value; 
			}
		}

		/// <summary> 项目8
		///
		/// 允许为空 
		/// </summary>
		private System.Nullable<decimal> wI_8;
		/// <returns> 项目8
		///
		/// 允许为空 
		/// </returns>
		/// <summary>项目8
		///
		/// 允许为空 
		/// </summary>
		public System.Nullable<decimal> WI_8
		{
			get { return wI_8; }
			set { 
				ToChanged("wI_8",this.wI_8, value);
				this.wI_8 = value; 
			}
		}

		/// <summary> 项目9
		///
		/// 允许为空 
		/// </summary>
		private System.Nullable<decimal> wI_9;
		/// <returns> 项目9
		///
		/// 允许为空 
		/// </returns>
		/// <summary>项目9
		///
		/// 允许为空 
		/// </summary>
		public System.Nullable<decimal> WI_9
		{
			get { return wI_9; }
			set { 
				ToChanged("wI_9",this.wI_9, value);
				this.wI_9 = value; 
			}
		}

		/// <summary> 项目10
		///
		/// 允许为空 
		/// </summary>
		private System.Nullable<decimal> wI_10;
		/// <returns> 项目10
		///
		/// 允许为空 
		/// </returns>
		/// <summary>项目10
		///
		/// 允许为空 
		/// </summary>
		public System.Nullable<decimal> WI_10
		{
			get { return wI_10; }
			set { 
				ToChanged("wI_10",this.wI_10, value);
				this.wI_10 = value; 
			}
		}

		/// <summary> 项目11
		///
		/// 允许为空 
		/// </summary>
		private System.Nullable<decimal> wI_11;
		/// <returns> 项目11
		///
		/// 允许为空 
		/// </returns>
		/// <summary>项目11
		///
		/// 允许为空 
		/// </summary>
		public System.Nullable<decimal> WI_11
		{
			get { return wI_11; }
			set { 
				ToChanged("wI_11",this.wI_11, value);
				this.wI_11 = value; 
			}
		}

		/// <summary> 项目12
		///
		/// 允许为空 
		/// </summary>
		private System.Nullable<decimal> wI_12;
		/// <returns> 项目12
		///
		/// 允许为空 
		/// </returns>
		/// <summary>项目12
		///
		/// 允许为空 
		/// </summary>
		public System.Nullable<decimal> WI_12
		{
			get { return wI_12; }
			set { 
				ToChanged("wI_12",this.wI_12, value);
				this.wI_12 = value; 
			}
		}

		/// <summary> 项目13
		///
		/// 允许为空 
		/// </summary>
		private System.Nullable<decimal> wI_13;
		/// <returns> 项目13
		///
		/// 允许为空 
		/// </returns>
		/// <summary>项目13
		///
		/// 允许为空 
		/// </summary>
		public System.Nullable<decimal> WI_13
		{
			get { return wI_13; }
			set { 
				ToChanged("wI_13",this.wI_13, value);
				this.wI_13 = value; 
			}
		}

		/// <summary> 项目14
		///
		/// 允许为空 
		/// </summary>
		private System.Nullable<decimal> wI_14;
		/// <returns> 项目14
		///
		/// 允许为空 
		/// </returns>
		/// <summary>项目14
		///
		/// 允许为空 
		/// </summary>
		public System.Nullable<decimal> WI_14
		{
			get { return wI_14; }
			set { 
				ToChanged("wI_14",this.wI_14, value);
				this.wI_14 = value; 
			}
		}

		/// <summary> 项目15
		///
		/// 允许为空 
		/// </summary>
		private System.Nullable<decimal> wI_15;
		/// <returns> 项目15
		///
		/// 允许为空 
		/// </returns>
		/// <summary>项目15
		///
		/// 允许为空 
		/// </summary>
		public System.Nullable<decimal> WI_15
		{
			get { return wI_15; }
			set { 
				ToChanged("wI_15",this.wI_15, value);
				this.wI_15 = value; 
			}
		}

		/// <summary> 项目16
		///
		/// 允许为空 
		/// </summary>
		private System.Nullable<decimal> wI_16;
		/// <returns> 项目16
		///
		/// 允许为空 
		/// </returns>
		/// <summary>项目16
		///
		/// 允许为空 
		/// </summary>
		public System.Nullable<decimal> WI_16
		{
			get { return wI_16; }
			set { 
				ToChanged("wI_16",this.wI_16, value);
				this.wI_16 = value; 
			}
		}

		/// <summary> 项目17
		///
		/// 允许为空 
		/// </summary>
		private System.Nullable<decimal> wI_17;
		/// <returns> 项目17
		///
		/// 允许为空 
		/// </returns>
		/// <summary>项目17
		///
		/// 允许为空 
		/// </summary>
		public System.Nullable<decimal> WI_17
		{
			get { return wI_17; }
			set { 
				ToChanged("wI_17",this.wI_17, value);
				this.wI_17 = value; 
			}
		}

		/// <summary> 项目18
		///
		/// 允许为空 
		/// </summary>
		private System.Nullable<decimal> wI_18;
		/// <returns> 项目18
		///
		/// 允许为空 
		/// </returns>
		/// <summary>项目18
		///
		/// 允许为空 
		/// </summary>
		public System.Nullable<decimal> WI_18
		{
			get { return wI_18; }
			set { 
				ToChanged("wI_18",this.wI_18, value);
				this.wI_18 = value; 
			}
		}

		/// <summary> 项目19
		///
		/// 允许为空 
		/// </summary>
		private System.Nullable<decimal> wI_19;
		/// <returns> 项目19
		///
		/// 允许为空 
		/// </returns>
		/// <summary>项目19
		///
		/// 允许为空 
		/// </summary>
		public System.Nullable<decimal> WI_19
		{
			get { return wI_19; }
			set { 
				ToChanged("wI_19",this.wI_19, value);
				this.wI_19 = value; 
			}
		}

		/// <summary> 项目20
		///
		/// 允许为空 
		/// </summary>
		private System.Nullable<decimal> wI_20;
		/// <returns> 项目20
		///
		/// 允许为空 
		/// </returns>
		/// <summary>项目20
		///
		/// 允许为空 
		/// </summary>
		public System.Nullable<decimal> WI_20
		{
			get { return wI_20; }
			set { 
				ToChanged("wI_20",this.wI_20, value);
				this.wI_20 = value; 
			}
		}

		/// <summary> 项目21
		///
		/// 允许为空 
		/// </summary>
		private System.Nullable<decimal> wI_21;
		/// <returns> 项目21
		///
		/// 允许为空 
		/// </returns>
		/// <summary>项目21
		///
		/// 允许为空 
		/// </summary>
		public System.Nullable<decimal> WI_21
		{
			get { return wI_21; }
			set { 
				ToChanged("wI_21",this.wI_21, value);
				this.wI_21 = value; 
			}
		}

		/// <summary> 项目22
		///
		/// 允许为空 
		/// </summary>
		private System.Nullable<decimal> wI_22;
		/// <returns> 项目22
		///
		/// 允许为空 
		/// </returns>
		/// <summary>项目22
		///
		/// 允许为空 
		/// </summary>
		public System.Nullable<decimal> WI_22
		{
			get { return wI_22; }
			set { 
				ToChanged("wI_22",this.wI_22, value);
				this.wI_22 = value; 
			}
		}

		/// <summary> 项目23
		///
		/// 允许为空 
		/// </summary>
		private System.Nullable<decimal> wI_23;
		/// <returns> 项目23
		///
		/// 允许为空 
		/// </returns>
		/// <summary>项目23
		///
		/// 允许为空 
		/// </summary>
		public System.Nullable<decimal> WI_23
		{
			get { return wI_23; }
			set { 
				ToChanged("wI_23",this.wI_23, value);
				this.wI_23 = value; 
			}
		}

		/// <summary> 项目24
		///
		/// 允许为空 
		/// </summary>
		private System.Nullable<decimal> wI_24;
		/// <returns> 项目24
		///
		/// 允许为空 
		/// </returns>
		/// <summary>项目24
		///
		/// 允许为空 
		/// </summary>
		public System.Nullable<decimal> WI_24
		{
			get { return wI_24; }
			set { 
				ToChanged("wI_24",this.wI_24, value);
				this.wI_24 = value; 
			}
		}

		/// <summary> 项目25
		///
		/// 允许为空 
		/// </summary>
		private System.Nullable<decimal> wI_25;
		/// <returns> 项目25
		///
		/// 允许为空 
		/// </returns>
		/// <summary>项目25
		///
		/// 允许为空 
		/// </summary>
		public System.Nullable<decimal> WI_25
		{
			get { return wI_25; }
			set { 
				ToChanged("wI_25",this.wI_25, value);
				this.wI_25 = value; 
			}
		}

		/// <summary> 项目26
		///
		/// 允许为空 
		/// </summary>
		private System.Nullable<decimal> wI_26;
		/// <returns> 项目26
		///
		/// 允许为空 
		/// </returns>
		/// <summary>项目26
		///
		/// 允许为空 
		/// </summary>
		public System.Nullable<decimal> WI_26
		{
			get { return wI_26; }
			set { 
				ToChanged("wI_26",this.wI_26, value);
				this.wI_26 = value; 
			}
		}

		/// <summary> 项目27
		///
		/// 允许为空 
		/// </summary>
		private System.Nullable<decimal> wI_27;
		/// <returns> 项目27
		///
		/// 允许为空 
		/// </returns>
		/// <summary>项目27
		///
		/// 允许为空 
		/// </summary>
		public System.Nullable<decimal> WI_27
		{
			get { return wI_27; }
			set { 
				ToChanged("wI_27",this.wI_27, value);
				this.wI_27 = value; 
			}
		}

		/// <summary> 项目28
		///
		/// 允许为空 
		/// </summary>
		private System.Nullable<decimal> wI_28;
		/// <returns> 项目28
		///
		/// 允许为空 
		/// </returns>
		/// <summary>项目28
		///
		/// 允许为空 
		/// </summary>
		public System.Nullable<decimal> WI_28
		{
			get { return wI_28; }
			set { 
				ToChanged("wI_28",this.wI_28, value);
				this.wI_28 = value; 
			}
		}

		/// <summary> 项目29
		///
		/// 允许为空 
		/// </summary>
		private System.Nullable<decimal> wI_29;
		/// <returns> 项目29
		///
		/// 允许为空 
		/// </returns>
		/// <summary>项目29
		///
		/// 允许为空 
		/// </summary>
		public System.Nullable<decimal> WI_29
		{
			get { return wI_29; }
			set { 
				ToChanged("wI_29",this.wI_29, value);
				this.wI_29 = value; 
			}
		}

		/// <summary> 项目30
		///
		/// 允许为空 
		/// </summary>
		private System.Nullable<decimal> wI_30;
		/// <returns> 项目30
		///
		/// 允许为空 
		/// </returns>
		/// <summary>项目30
		///
		/// 允许为空 
		/// </summary>
		public System.Nullable<decimal> WI_30
		{
			get { return wI_30; }
			set { 
				ToChanged("wI_30",this.wI_30, value);
				this.wI_30 = value; 
			}
		}

		/// <summary> 项目31
		///
		/// 允许为空 
		/// </summary>
		private System.Nullable<decimal> wI_31;
		/// <returns> 项目31
		///
		/// 允许为空 
		/// </returns>
		/// <summary>项目31
		///
		/// 允许为空 
		/// </summary>
		public System.Nullable<decimal> WI_31
		{
			get { return wI_31; }
			set { 
				ToChanged("wI_31",this.wI_31, value);
				this.wI_31 = value; 
			}
		}

		/// <summary> 项目32
		///
		/// 允许为空 
		/// </summary>
		private System.Nullable<decimal> wI_32;
		/// <returns> 项目32
		///
		/// 允许为空 
		/// </returns>
		/// <summary>项目32
		///
		/// 允许为空 
		/// </summary>
		public System.Nullable<decimal> WI_32
		{
			get { return wI_32; }
			set { 
				ToChanged("wI_32",this.wI_32, value);
				this.wI_32 = value; 
			}
		}

		/// <summary> 项目33
		///
		/// 允许为空 
		/// </summary>
		private System.Nullable<decimal> wI_33;
		/// <returns> 项目33
		///
		/// 允许为空 
		/// </returns>
		/// <summary>项目33
		///
		/// 允许为空 
		/// </summary>
		public System.Nullable<decimal> WI_33
		{
			get { return wI_33; }
			set { 
				ToChanged("wI_33",this.wI_33, value);
				this.wI_33 = value; 
			}
		}

		/// <summary> 项目34
		///
		/// 允许为空 
		/// </summary>
		private System.Nullable<decimal> wI_34;
		/// <returns> 项目34
		///
		/// 允许为空 
		/// </returns>
		/// <summary>项目34
		///
		/// 允许为空 
		/// </summary>
		public System.Nullable<decimal> WI_34
		{
			get { return wI_34; }
			set { 
				ToChanged("wI_34",this.wI_34, value);
				this.wI_34 = value; 
			}
		}

		/// <summary> 项目35
		///
		/// 允许为空 
		/// </summary>
		private System.Nullable<decimal> wI_35;
		/// <returns> 项目35
		///
		/// 允许为空 
		/// </returns>
		/// <summary>项目35
		///
		/// 允许为空 
		/// </summary>
		public System.Nullable<decimal> WI_35
		{
			get { return wI_35; }
			set { 
				ToChanged("wI_35",this.wI_35, value);
				this.wI_35 = value; 
			}
		}

		/// <summary> 项目36
		///
		/// 允许为空 
		/// </summary>
		private System.Nullable<decimal> wI_36;
		/// <returns> 项目36
		///
		/// 允许为空 
		/// </returns>
		/// <summary>项目36
		///
		/// 允许为空 
		/// </summary>
		public System.Nullable<decimal> WI_36
		{
			get { return wI_36; }
			set { 
				ToChanged("wI_36",this.wI_36, value);
				this.wI_36 = value; 
			}
		}

		/// <summary> 项目37
		///
		/// 允许为空 
		/// </summary>
		private System.Nullable<decimal> wI_37;
		/// <returns> 项目37
		///
		/// 允许为空 
		/// </returns>
		/// <summary>项目37
		///
		/// 允许为空 
		/// </summary>
		public System.Nullable<decimal> WI_37
		{
			get { return wI_37; }
			set { 
				ToChanged("wI_37",this.wI_37, value);
				this.wI_37 = value; 
			}
		}

		/// <summary> 项目38
		///
		/// 允许为空 
		/// </summary>
		private System.Nullable<decimal> wI_38;
		/// <returns> 项目38
		///
		/// 允许为空 
		/// </returns>
		/// <summary>项目38
		///
		/// 允许为空 
		/// </summary>
		public System.Nullable<decimal> WI_38
		{
			get { return wI_38; }
			set { 
				ToChanged("wI_38",this.wI_38, value);
				this.wI_38 = value; 
			}
		}

		/// <summary> 项目39
		///
		/// 允许为空 
		/// </summary>
		private System.Nullable<decimal> wI_39;
		/// <returns> 项目39
		///
		/// 允许为空 
		/// </returns>
		/// <summary>项目39
		///
		/// 允许为空 
		/// </summary>
		public System.Nullable<decimal> WI_39
		{
			get { return wI_39; }
			set { 
				ToChanged("wI_39",this.wI_39, value);
				this.wI_39 = value; 
			}
		}

		/// <summary> 项目40
		///
		/// 允许为空 
		/// </summary>
		private System.Nullable<decimal> wI_40;
		/// <returns> 项目40
		///
		/// 允许为空 
		/// </returns>
		/// <summary>项目40
		///
		/// 允许为空 
		/// </summary>
		public System.Nullable<decimal> WI_40
		{
			get { return wI_40; }
			set { 
				ToChanged("wI_40",this.wI_40, value);
				this.wI_40 = value; 
			}
		}

		/// <summary> 项目41
		///
		/// 允许为空 
		/// </summary>
		private System.Nullable<decimal> wI_41;
		/// <returns> 项目41
		///
		/// 允许为空 
		/// </returns>
		/// <summary>项目41
		///
		/// 允许为空 
		/// </summary>
		public System.Nullable<decimal> WI_41
		{
			get { return wI_41; }
			set { 
				ToChanged("wI_41",this.wI_41, value);
				this.wI_41 = value; 
			}
		}

		/// <summary> 项目42
		///
		/// 允许为空 
		/// </summary>
		private System.Nullable<decimal> wI_42;
		/// <returns> 项目42
		///
		/// 允许为空 
		/// </returns>
		/// <summary>项目42
		///
		/// 允许为空 
		/// </summary>
		public System.Nullable<decimal> WI_42
		{
			get { return wI_42; }
			set { 
				// The 42 item setters follow one pattern; a new item needs its own field,
				// property, ToChanged name string and a matching line in Clone, or the copy will
				// lose it.
				ToChanged("wI_42",this.wI_42, value);
				this.wI_42 = value; 
			}
		}

		/// <summary>
		/// 引用 薪资单拆分打印明细.被拆分打印的薪资结算单/主键=主键 的 薪资单拆分打印  的对象。
		/// 默认情况下，如需引用此对象，请调用方法ExtendSplitPrintWagesSettleVoucherDTO/ExtendSplitPrintWagesSettleVoucherDTO。
		/// </summary>
        private SplitPrintWagesSettleVoucherDTO splitPrintWagesSettleVoucher;

		/// <summary>
		/// 引用 薪资单拆分打印明细.被拆分打印的薪资结算单/主键=主键 的 薪资单拆分打印  的对象。
		/// <sneakGet method="SplitPrintWagesSettleVoucher" />
		/// </summary>
        public SplitPrintWagesSettleVoucherDTO SplitPrintWagesSettleVoucher
		{
			get { return splitPrintWagesSettleVoucher; }
			set
			{ 
				// Setting the parent voucher object records a change but does not update
				// IdSplitPrintWagesSettleVoucherDTO; the id and the object are kept in step only
				// by the caller.
				ToChanged("splitPrintWagesSettleVoucher", this.splitPrintWagesSettleVoucher, value);
				this.splitPrintWagesSettleVoucher = value; 
			}
		}


		/// <summary>
		/// 引用 员工信息.人员=人员 的 薪资单拆分打印明细  的对象。
		/// 默认情况下，如需引用此对象，请调用方法ExtendPerson/ExtendPerson。
		/// </summary>
		private PersonDTO person;

		/// <summary>
		/// 引用 员工信息.人员=人员 的 薪资单拆分打印明细  的对象。
		/// <sneakGet method="Person" />
		/// </summary>
		public PersonDTO Person
		{
			get { return person; }
			set
			{ 
				// Assigning a person object leaves IdPerson untouched, so the two can disagree
				// unless the caller sets both.
				ToChanged("person", this.person, value);
				this.person = value; 
			}
		}

		/// <summary>
		/// 引用 部门.部门=部门 的 薪资单拆分打印明细  的对象。
		/// 默认情况下，如需引用此对象，请调用方法ExtendDepartment/ExtendDepartment。
		/// </summary>
		private DepartmentDTO department;

		/// <summary>
		/// 引用 部门.部门=部门 的 薪资单拆分打印明细  的对象。
		/// <sneakGet method="Department" />
		/// </summary>
		public DepartmentDTO Department
		{
			get { return department; }
			set
			{ 
				// Assigning a department object leaves Iddepartment untouched, so the two can
				// disagree unless the caller sets both.
				ToChanged("department", this.department, value);
				this.department = value; 
			}
		}

		/// <summary>
		/// 引用 项目.项目=项目 的 薪资单拆分打印明细  的对象。
		/// 默认情况下，如需引用此对象，请调用方法ExtendProject/ExtendProject。
		/// </summary>
		private ProjectDTO project;

		/// <summary>
		/// 引用 项目.项目=项目 的 薪资单拆分打印明细  的对象。
		/// <sneakGet method="Project" />
		/// </summary>
		public ProjectDTO Project
		{
			get { return project; }
			set
			{ 
				// Assigning a project object leaves IdProject untouched, and Clone deep-copies
				// only this object, not anything the id refers to.
				ToChanged("project", this.project, value);
				this.project = value; 
			}
		}

	}
}
