/*
 * Holds one bracket of a personal income tax rate table as a serializable DTO. A bracket has a
 * lower and an upper taxable amount, a rate, a quick-deduction amount, a link and id for the
 * owning TaxRateDTO, and ten free EnumItem slots. Each setter passes the field name, the old value
 * and the new value to the inherited ToChanged before it stores the new value, and Clone makes a
 * field-by-field copy with RecordChange off. Unlike CloudTaxRateDetailsDTO, this class stores
 * numbers as double and validates nothing: no setter compares MinLine with MaxLine or rejects
 * negative values.
 */
namespace Ufida.T.WA.DTO
{
    using System;
    using Ufida.T.EAP.Domains;
    
    /// <summary>
    /// 个人所得税扣除税率表明细项
    /// </summary>
    [Serializable]
    public class TaxRateDetailDTO : Ufida.T.EAP.Domains.DTO
    {
        #region 字段

        /// <summary>
        /// The double fields default to 0, so a new row runs from 0 to 0 at rate 0 until its values
        /// are set.
        /// </summary>
        private double minLine;    //应纳税所得额底（元）
        private double maxLine;    //应纳税所得额顶（元）
        private double taxRate;    //税率(%)
        private double delNumber;    //速算扣除数（元）
        private string memo;    //备注
        private DateTime createdTime;    //创建时间
        /// <summary>
        /// The setters for wA_TaxRate and idwA_TaxRateDTO are independent, so setting one does not
        /// update the other.
        /// </summary>
        private TaxRateDTO wA_TaxRate;    //个人所得税扣除税率表
        private object idwA_TaxRateDTO;    //个人所得税扣除税率表
        /// <summary>
        /// The ten free items are separate fields with their own setters, and Clone copies each one
        /// by assignment.
        /// </summary>
        private EnumItem freeItem0;    //自由项0
        private EnumItem freeItem1;    //自由项1
        private EnumItem freeItem2;    //自由项2
        private EnumItem freeItem3;    //自由项3
        private EnumItem freeItem4;    //自由项4
        private EnumItem freeItem5;    //自由项5
        private EnumItem freeItem6;    //自由项6
        private EnumItem freeItem7;    //自由项7
        private EnumItem freeItem8;    //自由项8
        private EnumItem freeItem9;    //自由项9
        #endregion

        #region 属性

        /// <summary>
        /// 应纳税所得额底（元）
        /// </summary>
        public double MinLine
        {
            get { return this.minLine; }
            // ToChanged sees the old value only because it is called before the field is
            // overwritten.
            set { this.ToChanged("minLine", this.minLine, value); this.minLine = value; }
        }

        /// <summary>
        /// 应纳税所得额顶（元）
        /// </summary>
        public double MaxLine
        {
            get { return this.maxLine; }
            set { this.ToChanged("maxLine", this.maxLine, value); this.maxLine = value; }
        }

        /// <summary>
        /// 税率(%)
        /// </summary>
        public double TaxRate
        {
            get { return this.taxRate; }
            set { this.ToChanged("taxRate", this.taxRate, value); this.taxRate = value; }
        }

        /// <summary>
        /// 速算扣除数（元）
        /// </summary>
        public double DelNumber
        {
            get { return this.delNumber; }
            set { this.ToChanged("delNumber", this.delNumber, value); this.delNumber = value; }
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
        /// 创建时间
        /// </summary>
        public DateTime CreatedTime
        {
            get { return this.createdTime; }
            set { this.ToChanged("createdTime", this.createdTime, value); this.createdTime = value; }
        }
        /// <summary>
        /// 个人所得税扣除税率表
        /// </summary>
        public TaxRateDTO WA_TaxRate
        {
            get { return this.wA_TaxRate; }
            set { this.ToChanged("wA_TaxRate", this.wA_TaxRate, value); this.wA_TaxRate = value; }
        }

        /// <summary>
        /// 个人所得税扣除税率表
        /// </summary>
        public object IdwA_TaxRateDTO
        {
            get { return this.idwA_TaxRateDTO; }
            set { this.ToChanged("idwA_TaxRateDTO", this.idwA_TaxRateDTO, value); this.idwA_TaxRateDTO = value; }
        }
        /// <summary>
        /// 自由项0
        /// </summary>
        public EnumItem FreeItem0
        {
            get { return this.freeItem0; }
            set { this.ToChanged("freeItem0", this.freeItem0, value); this.freeItem0 = value; }
        }

        /// <summary>
        /// 自由项1
        /// </summary>
        public EnumItem FreeItem1
        {
            get { return this.freeItem1; }
            set { this.ToChanged("freeItem1", this.freeItem1, value); this.freeItem1 = value; }
        }

        /// <summary>
        /// 自由项2
        /// </summary>
        public EnumItem FreeItem2
        {
            get { return this.freeItem2; }
            set { this.ToChanged("freeItem2", this.freeItem2, value); this.freeItem2 = value; }
        }

        /// <summary>
        /// 自由项3
        /// </summary>
        public EnumItem FreeItem3
        {
            get { return this.freeItem3; }
            set { this.ToChanged("freeItem3", this.freeItem3, value); this.freeItem3 = value; }
        }

        /// <summary>
        /// 自由项4
        /// </summary>
        public EnumItem FreeItem4
        {
            get { return this.freeItem4; }
            set { this.ToChanged("freeItem4", this.freeItem4, value); this.freeItem4 = value; }
        }

        /// <summary>
        /// 自由项5
        /// </summary>
        public EnumItem FreeItem5
        {
            get { return this.freeItem5; }
            set { this.ToChanged("freeItem5", this.freeItem5, value); this.freeItem5 = value; }
        }

        /// <summary>
        /// 自由项6
        /// </summary>
        public EnumItem FreeItem6
        {
            get { return this.freeItem6; }
            set { this.ToChanged("freeItem6", this.freeItem6, value); this.freeItem6 = value; }
        }

        /// <summary>
        /// 自由项7
        /// </summary>
        public EnumItem FreeItem7
        {
            get { return this.freeItem7; }
            set { this.ToChanged("freeItem7", this.freeItem7, value); this.freeItem7 = value; }
        }

        /// <summary>
        /// 自由项8
        /// </summary>
        public EnumItem FreeItem8
        {
            get { return this.freeItem8; }
            set { this.ToChanged("freeItem8", this.freeItem8, value); this.freeItem8 = value; }
        }

        /// <summary>
        /// 自由项9
        /// </summary>
        public EnumItem FreeItem9
        {
            get { return this.freeItem9; }
            set { this.ToChanged("freeItem9", this.freeItem9, value); this.freeItem9 = value; }
        }


        #endregion

        #region 克隆

        /// <summary>
        /// Copies the bracket. The owning table is shared with the source when it is set, not
        /// cloned, because the table's rows point back to that same table.
        /// </summary>
        public override object Clone()
        {
            // Builds the new instance and fills its fields directly rather than through the
            // setters.
            TaxRateDetailDTO obj = new TaxRateDetailDTO();
            // RecordChange stays off while the copy is filled and takes the source's value as the
            // final step.
            obj.RecordChange = false;
            obj.ID = this.ID;
            obj.Name = this.Name;
            obj.Code = this.Code;
            obj.Ts = this.Ts;
            obj.Updated = this.Updated;
            obj.UpdatedBy = this.UpdatedBy;
            // The bracket numbers and memo are copied straight into the fields, so no ToChanged
            // call is made for them.
            obj.minLine = this.minLine;
            obj.maxLine = this.maxLine;
            obj.taxRate = this.taxRate;
            obj.delNumber = this.delNumber;
            obj.memo = this.memo;
            obj.createdTime = this.createdTime;
            // The table reference is copied only when it is set. Otherwise the copy keeps a null
            // table and only the id.
            if (this.wA_TaxRate != null)
            {
                obj.wA_TaxRate = this.wA_TaxRate;
            }
            obj.idwA_TaxRateDTO = this.idwA_TaxRateDTO;
            // The free items are assigned and not cloned.
            obj.freeItem0 = this.freeItem0;
            obj.freeItem1 = this.freeItem1;
            obj.freeItem2 = this.freeItem2;
            obj.freeItem3 = this.freeItem3;
            obj.freeItem4 = this.freeItem4;
            obj.freeItem5 = this.freeItem5;
            obj.freeItem6 = this.freeItem6;
            obj.freeItem7 = this.freeItem7;
            obj.freeItem8 = this.freeItem8;
            obj.freeItem9 = this.freeItem9;
            // The source's changed-property entries carry over, so the copy does not start with an
            // empty change list.
            obj.ChangedProperty.AddRange(this.ChangedProperty);
            obj.DynamicPropertyKeys.AddRange(this.DynamicPropertyKeys);
            // The keys were appended in one go and the values follow in source order, so each key
            // keeps its value's position.
            foreach (var item in this.DynamicPropertyValues)
            {
                // 值类型只做了浅复制
                if (item is ICloneable)
                {
                    // Only values that implement ICloneable get their own copy, and any other
                    // value, null included, is added as the same reference.
                    obj.DynamicPropertyValues.Add(((ICloneable)item).Clone());
                }
                else
                {
                    obj.DynamicPropertyValues.Add(item);
                }
            }
            // This is set after all copying so that the copy ends with the source's RecordChange
            // setting.
            obj.RecordChange = this.RecordChange;
            return obj;
        }
        #endregion
    }
}
