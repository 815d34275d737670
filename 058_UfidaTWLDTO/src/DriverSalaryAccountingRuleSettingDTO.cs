/*
 * Holds one driver salary accounting rule on top of the inherited score-matching rule fields: a
 * logistics status, a signed reason, two signed-quantity multipliers, and a driver given both as
 * an object and as an id. Every setter passes the change to the inherited ToChanged before storing
 * the value. Clone builds a copy field by field with change recording switched off, and turns it
 * back on only at the end.
 */
using System;
using System.Collections.Generic;

namespace Ufida.T.WL.DTO
{
   [Serializable]
    public class DriverSalaryAccountingRuleSettingDTO : Ufida.T.PBC.DTO.ScoreMatchingRuleSettingDTO
    {
        /// <summary>
        /// Each setter passes the lower-case field name, the old value and the new value to the
        /// inherited ToChanged before overwriting the field, so that call always receives the
        /// previous value.
        /// </summary>
        public Ufida.T.EAP.Domains.EnumItem LogisticsStatus
        {
            get
            {
                return this.logisticsStatus;
            }
            set
            {
                this.ToChanged("logisticsStatus", this.logisticsStatus, value);
                this.logisticsStatus = value;
            }
        }

        public Ufida.T.EAP.Domains.EnumItem SignedResason
        {
            get
            {
                return this.signedResason;
            }
            set
            {
                this.ToChanged("signedResason", this.signedResason, value);
                this.signedResason = value;
            }
        }

        /// <summary>
        /// Non-nullable, so an unset multiplier reads as 0. The multipliers in the WeiDu list are
        /// nullable instead.
        /// </summary>
        public decimal SignedQuantityMultiplier
        {
            get
            {
                return this.signedQuantityMultiplier;
            }
            set
            {
                this.ToChanged("signedQuantityMultiplier", this.signedQuantityMultiplier, value);
                this.signedQuantityMultiplier = value;
            }
        }

        public decimal AbnormalSignedQuantityMultiplier
        {
            get
            {
                return this.abnormalSignedQuantityMultiplier;
            }
            set
            {
                this.ToChanged("abnormalSignedQuantityMultiplier", this.abnormalSignedQuantityMultiplier, value);
                this.abnormalSignedQuantityMultiplier = value;
            }
        }

        public AA.DTO.PersonDTO Driver
        {
            get
            {
                return this.driver;
            }
            set
            {
                this.ToChanged("driver", this.driver, value);
                this.driver = value;
            }
        }

        /// <summary>
        /// IdDriver and Driver are stored apart; setting one leaves the other as it was.
        /// </summary>
        public object IdDriver
        {
            get
            {
                return this.idDriver;
            }
            set
            {
                this.ToChanged("idDriver", this.idDriver, value);
                this.idDriver = value;
            }
        }

        private EAP.Domains.EnumItem logisticsStatus;
        private EAP.Domains.EnumItem signedResason;
        private decimal signedQuantityMultiplier;
        private decimal abnormalSignedQuantityMultiplier;
        private AA.DTO.PersonDTO driver;
        private object idDriver;
        /// <summary>
        /// Returns a new instance. Base rule fields are copied through their setters, while this
        /// class's own fields are written straight into the private fields, so those never pass
        /// through ToChanged.
        /// </summary>
        public override object Clone()
        {
            DriverSalaryAccountingRuleSettingDTO item = new DriverSalaryAccountingRuleSettingDTO();
            // The copy starts with RecordChange false, so the base-class setters below run with it
            // off. The source's flag is restored only after all copying is done.
            item.RecordChange = false;
            item.ID = this.ID;
            item.Name = this.Name;
            item.Code = this.Code;
            item.Ts = this.Ts;
            item.Updated = this.Updated;
            item.UpdatedBy = this.UpdatedBy;
            item.CreatedTime = this.CreatedTime;
            item.IdentifyCode = this.IdentifyCode;
            item.BeginDate = this.BeginDate;
            item.EndDate = this.EndDate;
            item.Memo = this.Memo;
            item.Disabled = this.Disabled;
            item.Maker = this.Maker;
            item.MakerId = this.MakerId;
            item.MadeDate = this.MadeDate;
            item.VoucherState = this.VoucherState;
            item.AuditedDate = this.AuditedDate;
            item.Auditor = this.Auditor;
            item.AuditorId = this.AuditorId;
            item.LatestModifiedDate = this.LatestModifiedDate;
            item.Stop = this.Stop;
            item.ErrInfo = this.ErrInfo;
            item.signedQuantityMultiplier = this.signedQuantityMultiplier;
            item.abnormalSignedQuantityMultiplier = this.abnormalSignedQuantityMultiplier;
            item.logisticsStatus = this.logisticsStatus;
            item.signedResason = this.signedResason;
            item.idDriver = this.idDriver;
            // The driver and enum items are assigned as they are, not cloned, so the copy refers
            // to the same objects as the source.
            item.driver = this.driver;
            // Changed-property entries and dynamic keys are appended in source order. Values are
            // then appended in that same order, so key and value positions stay paired.
            item.ChangedProperty.AddRange(this.ChangedProperty);
            item.DynamicPropertyKeys.AddRange(this.DynamicPropertyKeys);
            foreach (object dynamicPropertyValue in this.DynamicPropertyValues)
            {
                // ICloneable values get their own copy. Any other value, including null, is shared
                // with the source.
                if (dynamicPropertyValue is ICloneable)
                {
                    item.DynamicPropertyValues.Add(((ICloneable)dynamicPropertyValue).Clone());
                }
                else
                {
                    item.DynamicPropertyValues.Add(dynamicPropertyValue);
                }
            }

            item.RecordChange = base.RecordChange;
            return item;
        }
    }
}
