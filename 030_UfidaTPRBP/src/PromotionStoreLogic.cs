/*
 * Rejects a promotion store row whose store, store type, department or district is already used by
 * another live row in the same list. Each check reads one field of the given row and compares its
 * string form with that field on every row not marked Deleted. It throws a BusinessException with
 * a resource code when the count of equal rows reaches two. A null row or an empty field makes a
 * check return without reading the list, and the four checks do not depend on each other.
 */
using System;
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
    using DTO = Ufida.T.EAP.Domains.DTO;
    /// <summary>
    /// Holds no state; each check reads only its arguments.
    /// </summary>
    public class PromotionStoreLogic
    {
        /// <summary>
        /// 校验商店是否重复
        /// </summary>
        public void CheckStoreUnique(SalesPromotionStoreDTO store, IEnumerable list)
        {
            if (store == null)
            {
                return;
            }
            if (store.Idstore == null)
            {
                return;
            }
            // One equal row is allowed, so the row may be part of list. The throw comes at the
            // second match, and later rows are not visited.
            string sIdinventory = (store.Idstore).ToString();
            int iCount = 0;
            foreach (DTO existingDTO in list)
            {
                if (existingDTO.Status != DTOStatus.Deleted)
                {
                    if (existingDTO.GetFieldValue("Idstore") != null)
                    {
                        string sExistingIdinventory = (existingDTO.GetFieldValue("Idstore")).ToString();

                        if (sIdinventory.Equals(sExistingIdinventory))
                        {
                            iCount++;
                        }
                    }
                    if (iCount >= 2)
                    {
                        // The message uses the Code of the row's Store object, so that reference
                        // must be loaded, not only Idstore.
                        throw new BusinessException("PR_SalesPromotion_00022", store.Store.Code);
                    }
                }
            }
        }

        /// <summary>
        /// 校验商店类型是否重复
        /// </summary>
        public void CheckStoreUnique_Type(SalesPromotionStoreDTO store, IEnumerable list)
        {
            if (store == null || store.StoreType == null)
            {
                return;
            }
            if (store.StoreType != null)
            {
                // The Name of the row's type is compared with the string form of each list row's
                // StoreType. The two match only when that string form equals the Name.
                var sIdinventory = store.StoreType.Name;
                int iCount = 0;
                foreach (DTO existingDTO in list)
                {
                    if (existingDTO.Status != DTOStatus.Deleted)
                    {
                        if (existingDTO.GetFieldValue("StoreType") != null)
                        {
                            string sExistingIdinventory = (existingDTO.GetFieldValue("StoreType")).ToString();

                            if (sIdinventory.Equals(sExistingIdinventory))
                            {
                                iCount++;
                            }
                        }
                        if (iCount > 1)
                        {
                            // The type name in the message comes from the list row that produced
                            // the second match.
                            var storeType = (EnumItem)existingDTO.GetFieldValue("StoreType");
                            throw new BusinessException("PR_SalesPromotion_00068", storeType.Name);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 校验部门是否重复
        /// </summary>
        public void CheckStoreUnique_Department(SalesPromotionStoreDTO store, IEnumerable list)
        {
            if (store == null)
            {
                return;
            }
            // A row without a department is not checked, and list rows without one never count.
            if (store.IdDepartment != null)
            {
                string sIdinventory = (store.IdDepartment).ToString();
                int iCount = 0;
                foreach (DTO existingDTO in list)
                {
                    if (existingDTO.Status != DTOStatus.Deleted)
                    {
                        if (existingDTO.GetFieldValue("IdDepartment") != null)
                        {
                            string sExistingIdinventory = (existingDTO.GetFieldValue("IdDepartment")).ToString();

                            if (sIdinventory.Equals(sExistingIdinventory))
                            {
                                iCount++;
                            }
                        }
                        if (iCount > 1)
                        {
                            // Needs the row's Department reference loaded for its Code.
                            throw new BusinessException("PR_SalesPromotion_00069", store.Department.Code);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 校验地区是否重复
        /// </summary>
        public void CheckStoreUnique_District(SalesPromotionStoreDTO store, IEnumerable list)
        {
            if (store == null)
            {
                return;
            }
            // Same rule as the department check, keyed on IdDistrict.
            if (store.IdDistrict != null)
            {
                string sIdinventory = (store.IdDistrict).ToString();
                int iCount = 0;
                foreach (DTO existingDTO in list)
                {
                    if (existingDTO.Status != DTOStatus.Deleted)
                    {
                        if (existingDTO.GetFieldValue("IdDistrict") != null)
                        {
                            string sExistingIdinventory = (existingDTO.GetFieldValue("IdDistrict")).ToString();

                            if (sIdinventory.Equals(sExistingIdinventory))
                            {
                                iCount++;
                            }
                        }
                        if (iCount > 1)
                        {
                            // Needs the row's District reference loaded for its Code.
                            throw new BusinessException("PR_SalesPromotion_00070", store.District.Code);
                        }
                    }
                }
            }
        }
    }
}
