using System;
using System.Collections.Generic;
using Ufida.T.AA.Interface.InvBarCode;
using Ufida.T.EAP.Domains;

namespace Ufida.T.ME.BE
{
    using DTO = Ufida.T.EAP.Domains.DTO;

    /// <summary>The second part of MECommonHelper (missing from the folder), written from its caller SetBarCodeInfo.</summary>
    public partial class MECommonHelper
    {
        /// <summary>
        /// 组织成表头字典：单据编码、营销机构编码
        /// </summary>
        private static Dictionary<string, string> ConvertToHeadDic(DTO voucherDTO)
        {
            Dictionary<string, string> headDic = new Dictionary<string, string>();
            headDic.Add("Code", voucherDTO.Code);
            DTO organ = voucherDTO.GetFieldValue("MarketingOrgan") as DTO;
            headDic.Add(InvBarCodeInfoEnum.MarketingOrganCode.ToString(), organ == null ? string.Empty : organ.Code);
            return headDic;
        }
    }
}
