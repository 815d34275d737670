/*
 * Carries the filter values of a driver salary rule batch insert. It writes them after the
 * inherited lines as labelled text lines for the batch-insert log.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Interface;

namespace Ufida.T.WL.DTO
{
   [Serializable]
    public class DriverSalaryAccountingRuleSettingWeiDuList : Ufida.T.PBC.DTO.ScoreMatchingRuleSettingWeiDuList
    {
        public decimal? SignedQuantityMultiplier;

        public decimal? AbnormalSignedQuantityMultiplier;

        public string LogisticsStatus = string.Empty;

        public string SignedResason = string.Empty;

        public string IdDriver = string.Empty;

        public override IList<string> MakeBatchInsertLogStringList()
        {
            var detailList = base.MakeBatchInsertLogStringList();
            // The batch insert type name is looked up through the enum service by code group and
            // the inherited BatchInsertTypeCode.
            var batchInsertTypeEnum = ServiceFactory.getService<IEnumService>().GetEnumItembyCode("PW_BatchInsertType", BatchInsertTypeCode);
            // A null multiplier prints as an empty string after its label.
            detailList.Add("签收数量乘数：" + SignedQuantityMultiplier.ToString());
            detailList.Add("异常签收数量乘数：" + AbnormalSignedQuantityMultiplier.ToString());
            detailList.Add("新增方式：" + batchInsertTypeEnum.Name);
            detailList.Add("物流状态id：" + LogisticsStatus);
            detailList.Add("签收异常原因id：" + SignedResason);

            return detailList;
           
        }

    }
}
