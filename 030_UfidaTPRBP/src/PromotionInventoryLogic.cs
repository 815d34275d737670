/*
 * Validates the item rows of a sales promotion. Each public check takes one row and the full row
 * list, builds a text key from the row's fields, and compares it with the same key built from
 * every list row not marked Deleted. A failed check throws a BusinessException that carries a
 * resource code. The duplicate checks allow one equal row, so the row may be part of the list, and
 * throw at the second. The sameness checks throw at the first row whose key differs.
 * CheckInventoryClassHasParent instead walks a whole promotion and uses InventoryClassCompare to
 * reject a class whose ID appears earlier in another selected class's InId path.
 */
using System;
using System.Collections; using System.Collections.Generic; using System.IO; using System.Linq; using System.Text.RegularExpressions; using Ufida.T.PR.DTO;
using Ufida.T.AA.DTO;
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
    using DTO = Ufida.T.EAP.Domains.DTO;
    /// <summary>
    /// Holds no state: every method reads only the DTOs passed in and either returns or throws.
    /// </summary>
    public class PromotionInventoryLogic
    {
        /// <summary>
        /// 校验商品是否重复 跟list中对比,list是真实值
        /// </summary>
        public void CheckInventoryUnique(DTO dto, IEnumerable list, int type)
        {

            // Nothing is checked unless the row has both an inventory and a unit, so a half-filled
            // row passes without error.
            if (dto.GetFieldValue("Idinventory") != null && dto.GetFieldValue("Idunit") != null)
            {
                if (dto.GetFieldValue("Idinventory").ToString() != string.Empty)
                {
                    // The key is the inventory id joined to the unit id with a "|" separator.
                    // For example, inventory "12" with unit "3" gives "12|3".
                    string sIdinventory = dto.GetFieldValue("Idinventory") + "|" + dto.GetFieldValue("Idunit").ToString();
                    // iCount runs across the whole loop: in mode 1 it counts equal rows, and in
                    // any other mode it counts differing rows.
                    int iCount = 0;
                    foreach (DTO existingDTO in list)
                    {
                        // This stays empty when a row has no inventory. Such a row never matches
                        // in mode 1, and it always counts as different in other modes, because
                        // this row's key is never empty.
                        string sExistingIdinventory = string.Empty;

                        // Rows marked Deleted are ignored, so a removed duplicate no longer
                        // counts.
                        if (existingDTO.Status != DTOStatus.Deleted)
                        {
                            if (existingDTO.GetFieldValue("Idinventory") != null)
                            {
                                sExistingIdinventory = (existingDTO.GetFieldValue("Idinventory")) + "|" + existingDTO.GetFieldValue("Idunit").ToString();
                            }

                            // type 1 demands uniqueness. Any other value demands that every live
                            // row carry the same inventory and unit as this one.
                            if (type == 1)
                            {
                                if (sIdinventory.Equals(sExistingIdinventory))
                                {
                                    iCount++;
                                }


                                // The test sits inside the loop, so the throw comes at the second
                                // match and later rows are not visited. Example: key "12|3"
                                // against live rows "12|3" and "12|3" reaches a count of 2 and
                                // throws.
                                if (iCount >= 2)
                                {
                                    // The message uses the Code of the row's Inventory object, so
                                    // that reference must be loaded on the row, not only its id.
                                    var sInventory = (InventoryDTO)dto.GetFieldValue("Inventory");
                                    //插入二级商品 抛出重复提示
                                    throw new BusinessException("PR_SalesPromotion_00021", sInventory.Code);
                                }
                            }
                            else
                            {
                                // Example: key "12|3" against live rows "12|3" and "12|5". The
                                // first row leaves the count at 0, the second raises it to 1, and
                                // the next test throws.
                                if (!sIdinventory.Equals(sExistingIdinventory))
                                {
                                    iCount++;
                                }

                                if (iCount > 0)
                                {
                                    // 不一致，直接出错，不满足促销要求
                                    throw new BusinessException("PR_SalesPromotion_00063");
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 检测商品分类\品牌的重复性 fileType为DTO的属性值是List对象还是Enum对象
        /// </summary>
        /// <param name="dto">DTO对象</param>
        /// <param name="list">DTO列表</param>
        /// <param name="fileType">DTO属性值类型</param>
        public void CheckInventoryClassAndCorpBrandUnique(DTO dto, IEnumerable list, string fileName, int fileType, int checkedType, string errMsg)
        {
            // A null field becomes an empty string before the test, so a row with no class or
            // brand is skipped rather than failing.
            if ((dto.GetFieldValue(fileName) == null ? "" : dto.GetFieldValue(fileName)).ToString() != string.Empty)
            {
                // fileType 1 keys the field by its string form. Any other fileType expects an
                // EnumItem and keys by its Id, so passing the wrong fileType for the field ends in
                // an invalid cast.
                string sFileName = (fileType == 1 ? dto.GetFieldValue(fileName).ToString() : ((EnumItem)dto.GetFieldValue(fileName)).Id);
                int iCount = 0;
                foreach (DTO existingDTO in list)
                {
                    if (existingDTO.Status != DTOStatus.Deleted)
                    {
                        // List rows whose field is null are skipped here. Unlike in
                        // CheckInventoryUnique, they never count as different in the sameness
                        // mode.
                        if (existingDTO.GetFieldValue(fileName) != null)
                        {
                            string sExistingFileName = (fileType == 1 ? existingDTO.GetFieldValue(fileName).ToString() : ((EnumItem)existingDTO.GetFieldValue(fileName)).Id);

                            // checkedType 2 counts rows equal to this one (duplicate check), and
                            // checkedType 1 counts rows that differ (sameness check). Any other
                            // checkedType counts nothing and never throws.
                            if ((checkedType == 2 && sFileName.Equals(sExistingFileName)) || (checkedType == 1 && !sFileName.Equals(sExistingFileName)))
                            {
                                iCount++;
                            }
                        }
                        // Both limits are tested after each live row, so the throw happens at the
                        // row that reaches the limit.
                        if (checkedType == 1 && iCount > 0)
                        {
                            // 不一致，直接出错，不满足促销要求
                            throw new BusinessException(errMsg);
                        }
                        else if (checkedType == 2 && iCount >= 2)
                        {
                            if (fileType == 1)
                            {
                                // The detail is read from the field named by fileName minus its
                                // first two characters. That field is expected to hold an
                                // InventoryClassDTO, whose Code goes into the message.
                                var sInventoryClass = (InventoryClassDTO)dto.GetFieldValue(fileName.Substring(2));
                                throw new BusinessException(errMsg, sInventoryClass.Code);
                            }
                            else
                            {
                                // For an enum field, the message shows the item's Name, not the Id
                                // used in the key.
                                var corpBrand = (EnumItem)dto.GetFieldValue(fileName);
                                //插入明细 重复抛出异常
                                throw new BusinessException(errMsg, corpBrand.Name);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 检测商品-满足条件的重复性
        /// </summary>
        /// <param name="dto">促销明细dto</param>
        /// <param name="list">全部促销明细dto</param>
        /// <param name="MeetCondition">满足条件</param>
        public void CheckInventoryAndValueUnique(DTO dto, IEnumerable list, EnumItem MeetCondition)
        {
            // The row takes part only when it names a non-empty inventory and a unit.
            if ((dto.GetFieldValue("Idinventory") != null) && (dto.GetFieldValue("Idinventory").ToString() != string.Empty) && (dto.GetFieldValue("Idunit") != null))
            {
                // At least one threshold must be set. MeetCondition picks the one used below, and
                // Convert.ToDecimal turns a null threshold into 0.
                if (dto.GetFieldValue("QuantityMeet") != null || dto.GetFieldValue("AmountMeet") != null)
                {
                    string sInventory = string.Empty;
                    // Code "00" keys on QuantityMeet and "01" on AmountMeet; with any other code
                    // the key stays empty. Formatting with f6 makes 5 and 5.0 both "5.000000", so
                    // inventory 12, unit 3 and quantity 5 give "12|3|5.000000".
                    if (MeetCondition.Code == "00")
                    {
                        sInventory = (dto.GetFieldValue("Idinventory")?.ToString() + "|" + dto.GetFieldValue("Idunit").ToString() + "|" + Convert.ToDecimal(dto.GetFieldValue("QuantityMeet")).ToString("f6"));

                    }
                    else if (MeetCondition.Code == "01")
                    {
                        sInventory = (dto.GetFieldValue("Idinventory")?.ToString() + "|" + dto.GetFieldValue("Idunit").ToString() + "|" + Convert.ToDecimal(dto.GetFieldValue("AmountMeet")).ToString("f6"));

                    }
                    int iCount = 0;
                    foreach (DTO existingDTO in list)
                    {
                        if (existingDTO.Status != DTOStatus.Deleted)
                        {
                            string sExistingInventory = string.Empty;
                            // List rows without an inventory keep an empty key.
                            if (existingDTO.GetFieldValue("Idinventory") != null)
                            {
                                if (MeetCondition.Code == "00")
                                {
                                    sExistingInventory = (existingDTO.GetFieldValue("Idinventory").ToString() + "|" + existingDTO.GetFieldValue("Idunit").ToString() + "|" + Convert.ToDecimal(existingDTO.GetFieldValue("QuantityMeet")).ToString("f6"));
                                }
                                else if (MeetCondition.Code == "01")
                                {
                                    sExistingInventory = (existingDTO.GetFieldValue("Idinventory").ToString() + "|" + existingDTO.GetFieldValue("Idunit").ToString() + "|" + Convert.ToDecimal (existingDTO.GetFieldValue("AmountMeet")).ToString("f6"));
                                }

                                // A row matches only when inventory, unit and the chosen threshold
                                // all agree, so the same item may appear again with a different
                                // threshold.
                                if (sInventory.Equals(sExistingInventory))
                                {
                                    iCount++;
                                }
                            }
                            // One match is allowed, and the second throws at once.
                            if (iCount >= 2)
                            {
                                InventoryDTO sInventory1 = (InventoryDTO)dto.GetFieldValue("Inventory");
                                // The PR_SalesPromotion_00051 text is formatted with the inventory
                                // code and the condition's Name. The result becomes the detail of
                                // error PR_SalesPromotion_00045.
                                string message = string.Format(ResourceHelper.GetResourceValue("PR", "PR_SalesPromotion_00051"), sInventory1.Code, MeetCondition.Name);
                                //插入二级商品 抛出重复提示
                                throw new BusinessException("PR_SalesPromotion_00045", message);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 检测商品分类-满足条件的重复性
        /// </summary>
        /// <param name="dto">促销明细dto</param>
        /// <param name="list">全部促销明细dto</param>
        /// <param name="MeetCondition">满足条件</param>
        public void CheckInventoryClassAndValueUnique(DTO dto, IEnumerable list, EnumItem MeetCondition)
        {
            // This works like CheckInventoryAndValueUnique, but the key holds only the class id
            // and the threshold, with no unit.
            if ((dto.GetFieldValue("IdinventoryClass") != null) && (dto.GetFieldValue("IdinventoryClass").ToString() != string.Empty))
            {
                if (dto.GetFieldValue("QuantityMeet") != null || dto.GetFieldValue("AmountMeet") != null)
                {
                    string sInventoryClass = string.Empty;
                    // Example: class 8 with AmountMeet 100 under code "01" gives "8|100.000000".
                    switch (MeetCondition.Code)
                    {
                        case "00":
                            sInventoryClass = (dto.GetFieldValue("IdinventoryClass")?.ToString() + "|" + Convert.ToDecimal(dto.GetFieldValue("QuantityMeet")).ToString("f6"));
                            break;
                        case "01":
                            sInventoryClass = dto.GetFieldValue("IdinventoryClass")?.ToString() + "|" + Convert.ToDecimal (dto.GetFieldValue("AmountMeet")).ToString("f6");
                            break;
                    }
                    int iCount = 0;
                    foreach (DTO existingDTO in list)
                    {
                        if (existingDTO.Status != DTOStatus.Deleted)
                        {
                            // List rows without a class are skipped and leave the count unchanged.
                            if (existingDTO.GetFieldValue("IdinventoryClass") != null)
                            {
                                string sExistingInventory = string.Empty;
                                switch (MeetCondition.Code)
                                {
                                    case "00":
                                        sExistingInventory = (existingDTO.GetFieldValue("IdinventoryClass").ToString() + "|" + Convert.ToDecimal(existingDTO.GetFieldValue("QuantityMeet")).ToString("f6"));
                                        break;
                                    case "01":
                                        sExistingInventory = (existingDTO.GetFieldValue("IdinventoryClass").ToString() + "|" + Convert.ToDecimal (existingDTO.GetFieldValue("AmountMeet")).ToString("f6"));
                                        break;
                                }

                                if (sInventoryClass.Equals(sExistingInventory))
                                {
                                    iCount++;
                                }

                            }
                            if (iCount >= 2)
                            {
                                var sInventory = (InventoryClassDTO)dto.GetFieldValue("InventoryClass");
                                // The message takes the Code of the row's InventoryClass object,
                                // which must be loaded along with IdinventoryClass.
                                string message = string.Format(ResourceHelper.GetResourceValue("PR", "PR_SalesPromotion_00052"), sInventory.Code, MeetCondition.Name);
                                //插入明细 重复抛出异常
                                throw new BusinessException("PR_SalesPromotion_00045", message);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 检测商品品牌-满足条件的重复性
        /// </summary>
        /// <param name="dto">促销明细dto</param>
        /// <param name="list">全部促销明细dto</param>
        /// <param name="MeetCondition">满足条件</param>
        public void CheckCorpBrandAndValueUnique(DTO dto, IEnumerable list, EnumItem MeetCondition)
        {
            // Brand rows are keyed by the brand EnumItem's Id and the selected threshold, joined
            // with a "|" separator.
            if ((dto.GetFieldValue("CorpBrand") != null) && (dto.GetFieldValue("CorpBrand").ToString() != string.Empty))
            {
                // Besides a brand, at least one threshold must be present.
                if (dto.GetFieldValue("QuantityMeet") != null || dto.GetFieldValue("AmountMeet") != null)
                {
                    string sCorpBrand = string.Empty;
                    switch (MeetCondition.Code)
                    {
                        case "00":
                            // The brand field is cast to EnumItem, so it must hold one. Example:
                            // brand Id "B" with QuantityMeet 2 gives "B|2.000000".
                            sCorpBrand = (((EnumItem)dto.GetFieldValue("CorpBrand")).Id + "|" + Convert.ToDecimal(dto.GetFieldValue("QuantityMeet")).ToString("f6"));
                            break;
                        case "01":
                            sCorpBrand = ((EnumItem)dto.GetFieldValue("CorpBrand")).Id + "|" + Convert.ToDecimal (dto.GetFieldValue("AmountMeet")).ToString("f6");
                            break;
                    }
                    int iCount = 0;
                    foreach (DTO existingDTO in list)
                    {
                        if (existingDTO.Status != DTOStatus.Deleted)
                        {
                            // List rows with no brand are skipped and leave the count unchanged.
                            if (((EnumItem)existingDTO.GetFieldValue("CorpBrand")) != null)
                            {
                                string sExistingInventory = string.Empty;
                                switch (MeetCondition.Code)
                                {
                                    case "00":
                                        sExistingInventory = (((EnumItem)existingDTO.GetFieldValue("CorpBrand")).Id + "|" + Convert.ToDecimal(existingDTO.GetFieldValue("QuantityMeet")).ToString("f6"));
                                        break;
                                    case "01":
                                        sExistingInventory = (((EnumItem)existingDTO.GetFieldValue("CorpBrand")).Id + "|" + Convert.ToDecimal (existingDTO.GetFieldValue("AmountMeet")).ToString("f6"));
                                        break;
                                }
                                if (sCorpBrand.Equals(sExistingInventory))
                                {
                                    iCount++;
                                }

                            }
                            if (iCount >= 2)
                            {
                                var sInventory = (EnumItem)dto.GetFieldValue("CorpBrand");
                                // The brand's Name fills the PR_SalesPromotion_00053 text, which
                                // is then wrapped in error PR_SalesPromotion_00045 like the other
                                // threshold checks.
                                string message = string.Format(ResourceHelper.GetResourceValue("PR", "PR_SalesPromotion_00053"), sInventory.Name, MeetCondition.Name);
                                //插入明细 重复抛出异常
                                throw new BusinessException("PR_SalesPromotion_00045", message);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 验证分类选择层级，非根分类不能插入。
        /// </summary>
        /// <param name="dto">促销dto</param>
        public void CheckInventoryClassHasParent(SalesPromotionDTO dto)
        {
            // Each detail's class is compared with the classes on all live details, itself
            // included. Each MultDetail's class is compared only with sibling MultDetails of the
            // same detail.
            foreach (SalesPromotionDetailDTO detail in dto.Details)
            {
                if (detail.InventoryClass != null && detail.InventoryClass.ID != null && detail.InventoryClass.ID.ToString() != string.Empty)
                {
                    // This continue sits inside the class test. A deleted detail with a class
                    // therefore also skips its MultDetails, while a deleted detail without a class
                    // still has them checked.
                    if (detail.Status == DTOStatus.Deleted)
                    {
                        continue;
                    }
                    // InId is split on '_'; a single-segment path is not checked. Example: InId
                    // "1_5_9" gives ["1","5","9"], and another live row holding class 5 raises the
                    // error.
                    string[] parentIDArray = detail.InventoryClass.InId.Split('_');
                    if (parentIDArray.Length != 0 && parentIDArray.Length > 1)
                    {
                        foreach (SalesPromotionDetailDTO existingDetailDTO in dto.Details)
                        {
                            if (existingDetailDTO.Status != DTOStatus.Deleted)
                            {
                                // A live row without a class is skipped, so later rows and the
                                // MultDetails are still checked.
                                if (existingDetailDTO.InventoryClass == null || existingDetailDTO.InventoryClass.ID == null)
                                {
                                    continue;
                                }
                                if (existingDetailDTO.InventoryClass.ID.ToString() == string.Empty)
                                {
                                    continue;
                                }
                                // The message names the row whose class was found in the path
                                // first, and the current detail's class second.
                                InventoryClassCompare(existingDetailDTO.InventoryClass, parentIDArray, detail.InventoryClass.Name);
                            }
                        }
                    }
                }
                // The MultDetails loop runs for every detail, whether or not the detail itself has
                // a class.
                foreach (SalesPromotionMultDetailDTO mulDetail in detail.MultDetails)
                {
                    if (mulDetail.InventoryClass != null && mulDetail.InventoryClass.ID != null && mulDetail.InventoryClass.ID.ToString() != string.Empty)
                    {
                        if (mulDetail.Status != DTOStatus.Deleted)
                        {
                            string[] parentIDArray = mulDetail.InventoryClass.InId.Split('_');
                            if (parentIDArray.Length != 0 && parentIDArray.Length > 1)
                            {
                                // Only siblings under the same detail are compared; MultDetails of
                                // other details are not looked at.
                                foreach (var existingMulDetailDTO in detail.MultDetails)
                                {
                                    if (existingMulDetailDTO.Status != DTOStatus.Deleted)
                                    {
                                        if (existingMulDetailDTO.InventoryClass == null || existingMulDetailDTO.InventoryClass.ID == null)
                                        {
                                            continue;
                                        }
                                        if (existingMulDetailDTO.InventoryClass.ID.ToString() == string.Empty)
                                        {
                                            continue;
                                        }
                                        InventoryClassCompare(existingMulDetailDTO.InventoryClass, parentIDArray, mulDetail.InventoryClass.Name);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Compares every path segment except the last with the class ID as text. At the first
        /// equal segment it throws PR_SalesPromotion_00045, detailed with the formatted
        /// PR_SalesPromotion_00044 text. A class whose ID equals only the last segment passes.
        /// </summary>
        private void InventoryClassCompare(InventoryClassDTO classDto, string[] parentIDArray, string InventoryClassName)
        {
            for (int i = 0; i < parentIDArray.Length - 1; i++)
            {
                if (parentIDArray[i] == classDto.ID.ToString())
                {
                    string message = string.Format(ResourceHelper.GetResourceValue("PR", "PR_SalesPromotion_00044"), classDto.Name, InventoryClassName);
                    throw new BusinessException("PR_SalesPromotion_00045", message);
                }
            }
        }
    }
}
