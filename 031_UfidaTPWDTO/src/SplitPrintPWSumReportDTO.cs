using System;
using System.Collections.Generic;
using System.Collections;

using Ufida.T.EAP.Domains;

namespace Ufida.T.PW.DTO
{
    /// <summary>
    /// 计件工资报表
    /// </summary>
    [Serializable]
    public class SplitPrintPWSumReportDTO : EAP.Domains.DTO
    {
        /// <summary>
        /// 计件工资报表明细
        /// </summary>
        private IList<SplitPrintPWReportDetailDTO> details = new List<SplitPrintPWReportDetailDTO>();
        /// <summary>
        /// 计件工资报表明细
        /// </summary>
        public IList<SplitPrintPWReportDetailDTO> Details
        {
            get { return details; }
            set
            {
                // Setting Details to null is ignored, so the list is never null and the loop in
                // Clone is always valid.
                if (value == null) return;
                ToChanged("details", details, value);
                details = value;
            }
        }


        /// <summary>
        /// 克隆方法
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            SplitPrintPWSumReportDTO dto = new SplitPrintPWSumReportDTO();
            dto.RecordChange = false;
            dto.ID = this.ID;
            dto.Name = this.Name;

            dto.Code = this.Code;
            dto.Ts = this.Ts;
            dto.Updated = this.Updated;
            dto.UpdatedBy = this.UpdatedBy;
            // Each detail row is deep-cloned into the copy's fresh list, in the same order. The
            // back-reference from a row to its summary is not set on the cloned rows.
            foreach (SplitPrintPWReportDetailDTO detail in this.details)
            {
                dto.details.Add((SplitPrintPWReportDetailDTO)detail.Clone());
            }
            dto.ChangedProperty.AddRange(this.ChangedProperty);
            dto.DynamicPropertyKeys.AddRange(this.DynamicPropertyKeys);
            foreach (object obj in this.DynamicPropertyValues)
            {
                if (obj is ICloneable)
                {
                    dto.DynamicPropertyValues.Add(((ICloneable)obj).Clone());
                }
                else
                {
                    dto.DynamicPropertyValues.Add(obj);
                }
            }
            // Tracking is restored only after the copy is complete, matching the source's setting.
            dto.RecordChange = this.RecordChange;
            return dto;
        }
    }
#if false // 与 PwEntity.cs 的 ValueTypeEnum 重名（无调用者），那一份编译
    public enum ValueTypeEnum
    {
        Decimal = 51526,
        Int = 51527,
        String = 51528
    }
#endif
}
