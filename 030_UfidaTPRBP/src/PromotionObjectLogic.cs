/*
 * Clears the detail fields that do not belong to the promotion's chosen object kind, so each row
 * keeps only its item, class or brand fields. PromotionObject code "00" keeps inventory and unit,
 * "01" keeps class and Inid, and "02" keeps the brand; each case nulls the rest. MultDetails are
 * cleared the same way only when the PromotionType code is "04". A null PromotionObject or any
 * other code leaves the promotion unchanged.
 */
using System.Collections; using System.Collections.Generic; using System.IO; using System.Linq; using System.Text.RegularExpressions; using Ufida.T.PR.DTO;
using Ufida.T.EAP.Cache.Interface;
using Ufida.T.EAP.Core;
using Ufida.T.EAP.DBLayer;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.DTOPersister;
using Ufida.T.EAP.DTOUtils;
using Ufida.T.EAP.Privilege.Util;
using Ufida.T.EAP.SessionService;
using Ufida.T.Generator.DataAccessFramework;
using Ufida.T.EAP.ErrorInfo;
using System.Data.Common;
using Ufida.T.EAP.BusinessAop;
using Ufida.T.EAP.AopBase;
using Ufida.T.EAP.DataSctructs;
using Ufida.T.EAP.ServiceFactory;
using Ufida.T.PR.BE;


namespace Ufida.T.PR.BP
{
    /// <summary>
    /// Holds no state; the only method edits the promotion passed in.
    /// </summary>
    public class PromotionObjectLogic
    {
        /// <summary>
        /// 优惠对象根据促销商品设置清除不需要的促销品项
        /// </summary>
        /// <param name="dto">促销dto</param>
        public void AccordingToThePromotionObjectSet(SalesPromotionDTO dto)
        {
            // With no PromotionObject the details are left as they are, whatever fields they hold.
            if (dto.PromotionObject != null)
            {
                switch (dto.PromotionObject.Code)
                {
                    //存商品
                    case "00":
                        // PromotionType is read inside this loop, so it must be non-null whenever
                        // the promotion has details and this case is taken. The same holds for the
                        // other two cases.
                        foreach (var item in dto.Details)
                        {
                            item.IdinventoryClass = null;
                            item.Inid = null;
                            item.CorpBrand = null;
                            // 遍历促销赠送细节
                            if (dto.PromotionType.Code == "04")
                            {
                                // Each MultDetail loses the same three fields as its parent row,
                                // keeping both levels on the same object kind.
                                foreach (SalesPromotionMultDetailDTO mDetailDTO in item.MultDetails)
                                {
                                    mDetailDTO.IdinventoryClass = null;
                                    mDetailDTO.Inid = null;
                                    mDetailDTO.CorpBrand = null;
                                }
                            }
                        }
                        break;
                    // 存商品分类
                    case "01":
                        // 遍历促销明细对象
                        foreach (var item in dto.Details)
                        {
                            item.Idinventory = null;
                            item.Idunit = null;
                            item.CorpBrand = null;
                            // 遍历促销赠送细节
                            if (dto.PromotionType.Code == "04")
                            { 
                                foreach (SalesPromotionMultDetailDTO mDetailDTO in item.MultDetails)
                                {
                                    mDetailDTO.Idinventory = null;
                                    mDetailDTO.Idunit = null;
                                    mDetailDTO.CorpBrand = null;
                                }
                            }
                        }
                        break;
                    // 存品牌
                    case "02":
                        // 遍历促销明细对象
                        foreach (var item in dto.Details)
                        {
                            // Only CorpBrand is kept here; the class, Inid, inventory and unit are
                            // all cleared.
                            item.IdinventoryClass = null;
                            item.Inid = null;
                            item.Idinventory = null;
                            item.Idunit = null;
                            // 遍历促销赠送细节
                            if (dto.PromotionType.Code == "04")
                            {
                                foreach (SalesPromotionMultDetailDTO mDetailDTO in item.MultDetails)
                                {
                                    mDetailDTO.IdinventoryClass = null;
                                    mDetailDTO.Inid = null;
                                    mDetailDTO.Idinventory = null;
                                    mDetailDTO.Idunit = null;
                                }
                            }
                        }
                        break;
                }
            }
        }
    }
}
