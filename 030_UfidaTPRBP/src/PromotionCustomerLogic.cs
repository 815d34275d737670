/*
 * Validates a sales promotion document before it is saved. IsSameDimensionUniqueness queries the
 * database for other promotions of the same type whose date range overlaps this one, and returns a
 * flag rather than throwing. The other checks work only on the in-memory customer lines of the
 * DTO. They reject a line whose referenced record (customer, customer class, department, person or
 * district) repeats on another line. They also reject a line whose class, department or district
 * ID appears among the leading segments of another line's InId. These checks report failure by
 * throwing BusinessException with a resource code, and the class keeps no state between calls.
 */
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.PR.BE;
using Ufida.T.PR.DTO;
using Ufida.T.PRT.Interface;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ufida.T.EAP.DataStruct;

namespace Ufida.T.PR.BP
{
    using DTO = Ufida.T.EAP.Domains.DTO;
    /// <summary>
    /// Every method is static and reads only its DTO argument, plus the database session for the
    /// header check, so the checks can be called in any order.
    /// </summary>
    public static class PromotionCustomerLogic
    {
        /// <summary>
        /// 判断单据头是否有重复（根据类型，组织，生效时间判断）
        /// </summary>
        public static bool IsSameDimensionUniqueness(SalesPromotionDTO dto)
        {
            // The two branches below are exact complements on the type code, so one of them always
            // replaces this empty string before the query runs.
            string sql = string.Empty;
            DateTime BeginTime = dto.BeginDate;
            DateTime Endtime = dto.EndDate;
            string Type = dto.PromotionType.Id;
            // Promotion types other than "10", "11" and "12" are compared through the
            // PromotionStore enum. Those three types are compared through the PromotionCustomer
            // enum instead.
            if (dto.PromotionType.Code != "10" &&
                dto.PromotionType.Code != "11" && dto.PromotionType.Code != "12")
            {
                // Two ranges overlap when the stored begin is on or before the new end ({4}) and
                // the stored end is on or after the new begin ({0}). For example, days 1–10
                // against days 5–15 match. Because c.Code is compared with '<>', rows whose left
                // join found no enum item give NULL and are excluded too.
                sql = @"
                    select a.id from PR_SalesPromotion a
                                       left join eap_EnumItem b on a.voucherstate=b.id
                                       left join eap_EnumItem c on a.PromotionStore=c.id
                    where  a.begindate <={4} and a.enddate>={0} and a.promotiontype='{1}' and b.Code='01'and c.Code <>'00' and c.code<>'{2}' and a.id<>'{3}' ";
                // Placeholders are filled as {0}=begin, {1}=type id, {2}=store code, {3}=own id
                // and {4}=end. The string values pass through SqlText so an embedded quote cannot
                // end the literal early.
                sql = string.Format(sql, TPDateTime.ToSQL(BeginTime), SqlText(Type), SqlText(dto.PromotionStore.Code), SqlText(dto.ID), TPDateTime.ToSQL(Endtime));
            }
            else if (dto.PromotionType.Code == "10" || dto.PromotionType.Code == "11" || dto.PromotionType.Code == "12")
            {
                // Same overlap query as above, but joined on PromotionCustomer so the excluded
                // code comes from the customer dimension.
                sql = @"
                    select a.id from PR_SalesPromotion a
                                       left join eap_EnumItem b on a.voucherstate=b.id
                                       left join eap_EnumItem c on a.PromotionCustomer=c.id
                    where a.begindate <={4} and a.enddate>={0} and a.promotiontype='{1}' and b.Code='01'and c.Code <>'00' and c.Code<>'{2}' and a.id<>'{3}' ";
                sql = string.Format(sql, TPDateTime.ToSQL(BeginTime), SqlText(Type), SqlText(dto.PromotionCustomer.Code), SqlText(dto.ID), TPDateTime.ToSQL(Endtime));
            }

            // Only the row count is used: one or more conflicting promotions makes the method
            // return true.
            DataTable dt = DBSessionFactory.getDBSession().findDataTable(sql);
            if (dt.Rows.Count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL literal.
        /// Convert.ToString turns a null into an empty string, so a missing value becomes ''.
        /// </summary>
        private static string SqlText(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// 检查辅助核算信息的档案是否重复的过程
        /// </summary>
        public static void CheckPromotionCustomerList(SalesPromotionDTO dto)
        {
            // A null DTO, a null list or an empty list skips all checks and timestamps.
            if (dto != null && dto.Customers != null && dto.Customers.Count > 0)
            {
                foreach (SalesPromotionCustomerDTO tmpDto in dto.Customers)
                {
                    if (tmpDto.Status != DTOStatus.Deleted)
                    {
                        // Duplicate-line checks apply only to the customer-based promotion types.
                        // Lines of other types still receive the timestamp below.
                        if (dto.PromotionType.Code == "10" ||
                            dto.PromotionType.Code == "11" || dto.PromotionType.Code == "12")
                        {
                            // The PromotionCustomer code picks the dimension: "00" customer, "01"
                            // customer class, "02" department, "03" person, "04" district. Any
                            // other code runs no check.
                            if (dto.PromotionCustomer.Code == "00")
                            {
                                CheckLineUnique_Customer(tmpDto, dto.Customers);
                            }
                            else if (dto.PromotionCustomer.Code == "01")
                            {
                                CheckLineUnique_CustomerClass(tmpDto, dto.Customers);
                            }
                            else if (dto.PromotionCustomer.Code == "02")
                            {
                                CheckLineUnique_Department(tmpDto, dto.Customers);
                            }
                            else if (dto.PromotionCustomer.Code == "03")
                            {
                                CheckLineUnique_Person(tmpDto, dto.Customers);
                            }
                            else if (dto.PromotionCustomer.Code == "04")
                            {
                                CheckLineUnique_District(tmpDto, dto.Customers);
                            }
                        }
                        // Every non-deleted line gets the current time, whether or not a duplicate
                        // check ran, and is stamped only after its check passes.
                        tmpDto.Createdtime = DateTime.Now;
                    }
                }
            }
        }

        #region 检查辅助核算项是否有重复行
        /// <summary>
        /// Skips lines with no customer reference. Otherwise it counts how often this line's
        /// IdCustomer appears among the non-deleted lines.
        /// </summary>
        private static void CheckLineUnique_Customer(SalesPromotionCustomerDTO tmpDto, IEnumerable tmpList)
        {
            if (tmpDto == null || tmpDto.Customer == null) return;
            if (string.IsNullOrEmpty(tmpDto.IdCustomer.ToString())) return;
            string objsID = tmpDto.IdCustomer.ToString();
            int _flag = 0;
            // The count starts at zero on each call because GetErrMsg receives the counter by
            // value.
            GetErrMsg(tmpList, objsID, "IdCustomer", _flag, tmpDto.Customer.Code, "PR_SalesPromotion_00058");

        }

        /// <summary>
        /// Same as the customer check, keyed on IdCustomerClass with its own error code.
        /// </summary>
        private static void CheckLineUnique_CustomerClass(SalesPromotionCustomerDTO tmpDto, IEnumerable tmpList)
        {
            if (tmpDto == null || tmpDto.CustomerClass == null) return;
            if (string.IsNullOrEmpty(tmpDto.IdCustomerClass.ToString())) return;
            string objsID = tmpDto.IdCustomerClass.ToString();
            int _flag = 0;
            GetErrMsg(tmpList, objsID, "IdCustomerClass", _flag, tmpDto.CustomerClass.Code, "PR_SalesPromotion_00059");

        }

        /// <summary>
        /// Same as the customer check, keyed on IdDepartment.
        /// </summary>
        private static void CheckLineUnique_Department(SalesPromotionCustomerDTO tmpDto, IEnumerable tmpList)
        {
            if (tmpDto == null || tmpDto.Department == null) return;
            if (string.IsNullOrEmpty(tmpDto.IdDepartment.ToString())) return;
            string objsID = tmpDto.IdDepartment.ToString();
            int _flag = 0;
            GetErrMsg(tmpList, objsID, "IdDepartment", _flag, tmpDto.Department.Code, "PR_SalesPromotion_00060");

        }

        /// <summary>
        /// Same as the customer check, keyed on IdPerson.
        /// </summary>
        private static void CheckLineUnique_Person(SalesPromotionCustomerDTO tmpDto, IEnumerable tmpList)
        {
            if (tmpDto == null || tmpDto.Person == null) return;
            if (string.IsNullOrEmpty(tmpDto.IdPerson.ToString())) return;
            string objsID = tmpDto.IdPerson.ToString();
            int _flag = 0;
            GetErrMsg(tmpList, objsID, "IdPerson", _flag, tmpDto.Person.Code, "PR_SalesPromotion_00061");

        }

        /// <summary>
        /// Same as the customer check, keyed on IdDistrict.
        /// </summary>
        private static void CheckLineUnique_District(SalesPromotionCustomerDTO tmpDto, IEnumerable tmpList)
        {
            if (tmpDto == null || tmpDto.District == null) return;
            if (string.IsNullOrEmpty(tmpDto.IdDistrict.ToString())) return;
            string objsID = tmpDto.IdDistrict.ToString();
            int _flag = 0;
            GetErrMsg(tmpList, objsID, "IdDistrict", _flag, tmpDto.District.Code, "PR_SalesPromotion_00062");

        }

        /// <summary>
        /// Walks the whole list and counts non-deleted entries whose field named fileName has the
        /// same text as objsID. The line being checked is itself in the list, so its own match
        /// makes the first count. A second match means a duplicate, and objCode is passed into the
        /// exception for the message.
        /// </summary>
        private static void GetErrMsg(IEnumerable tmpList, string objsID, string fileName, int flag, string objCode, string errCode)
        {
            // Each element is cast to the DTO base type so the field can be read by name through
            // GetFieldValue.
            foreach (DTO _dto in tmpList)
            {
                if (_dto.Status != DTOStatus.Deleted)
                {
                    if (_dto.GetFieldValue(fileName) != null)
                    {
                        string id = _dto.GetFieldValue(fileName).ToString();
                        if (objsID.Equals(id))
                        {
                            // The counter is a local copy, so matches found here are not seen by
                            // the caller or by later calls.
                            flag++;
                        }
                    }
                    // Example with lines A, B, A: checking the first A counts itself (1), skips B,
                    // then reaches the third line (2) and throws. The throw happens as soon as the
                    // second match is seen.
                    if (flag >= 2)
                    {
                        throw new BusinessException(errCode, objCode);
                    }
                }
            }
        }
        #endregion

        #region 检查辅助核算项是否有包含行
        /// <summary>
        /// For each non-deleted line with a customer class, the class's InId is split on '_'. The
        /// method throws if any other non-deleted line's class ID equals one of the segments before
        /// the last.
        /// </summary>
        public static void CheckCustomerClassHasParent(SalesPromotionDTO dto)
        {
            foreach (SalesPromotionCustomerDTO tmpDto in dto.Customers)
            {
                if (tmpDto.CustomerClass != null && tmpDto.CustomerClass.ID != null && tmpDto.CustomerClass.ID.ToString() != string.Empty)
                {
                    if (tmpDto.Status != DTOStatus.Deleted)
                    {
                        // For example, InId "3_7_12" gives segments 3, 7 and 12. Only 3 and 7 are
                        // compared below.
                        string[] tmpCode = tmpDto.CustomerClass.InId.Split('_');
                        // A single segment has no leading parts to compare, so that line is
                        // skipped.
                        if (tmpCode.Length != 0 && tmpCode.Length > 1)
                        {
                            foreach (SalesPromotionCustomerDTO tdto in dto.Customers)
                            {
                                if (tdto.Status != DTOStatus.Deleted)
                                {
                                    // These returns end the whole method, not just this line. The
                                    // first non-deleted line without a usable class stops every
                                    // remaining comparison.
                                    if (tdto.CustomerClass == null) return;
                                    if (tdto.CustomerClass.ID == null) return;
                                    if (tdto.CustomerClass.ID.ToString() == string.Empty) return;
                                    if (tdto.Status != DTOStatus.Deleted)
                                    {
                                        // The loop stops one short of the end, so the last segment
                                        // is never compared.
                                        for (int i = 0; i < tmpCode.Length - 1; i++)
                                        {
                                            if (tmpCode[i] == tdto.CustomerClass.ID.ToString())
                                            {
                                                // The resource text is formatted with the matching
                                                // line's class name first and the checked line's
                                                // class name second. The result becomes the message
                                                // of a fixed error code.
                                                string s = string.Format(ResourceHelper.GetResourceValue("PR", "PR_SalesPromotion_00044"), tdto.CustomerClass.Name, tmpDto.CustomerClass.Name);
                                                throw new BusinessException("PR_SalesPromotion_00045", s);
                                            }
                                        }
                                    }
                                }
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same segment comparison as the customer-class check, applied to the department on each
        /// line.
        /// </summary>
        public static void CheckDepartmentClassHasParent(SalesPromotionDTO dto)
        {
            foreach (SalesPromotionCustomerDTO tmpDto in dto.Customers)
            {
                if (tmpDto.Department != null && tmpDto.Department.ID != null && tmpDto.Department.ID.ToString() != string.Empty)
                {
                    if (tmpDto.Status != DTOStatus.Deleted)
                    {
                        string[] tmpCode = tmpDto.Department.InId.Split('_');
                        if (tmpCode.Length != 0 && tmpCode.Length > 1)
                        {
                            foreach (SalesPromotionCustomerDTO tdto in dto.Customers)
                            {
                                if (tdto.Status != DTOStatus.Deleted)
                                {
                                    // As in the customer-class check, a non-deleted line without a
                                    // usable department ends the whole method.
                                    if (tdto.Department == null || tdto.Department.ID == null) return;
                                    if (tdto.Department.ID.ToString() == string.Empty) return;
                                    if (tdto.Status != DTOStatus.Deleted)
                                    {
                                        for (int i = 0; i < tmpCode.Length - 1; i++)
                                        {
                                            if (tmpCode[i] == tdto.Department.ID.ToString())
                                            {
                                                // The matching line's department name goes first,
                                                // and the checked line's department name second.
                                                string s = string.Format(ResourceHelper.GetResourceValue("PR", "PR_SalesPromotion_00044"), tdto.Department.Name, tmpDto.Department.Name);
                                                throw new BusinessException("PR_SalesPromotion_00045", s);
                                            }
                                        }
                                    }
                                }
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same segment comparison as the customer-class check, applied to the district on each
        /// line.
        /// </summary>
        public static void CheckDistrictClassHasParent(SalesPromotionDTO dto)
        {
            foreach (SalesPromotionCustomerDTO tmpDto in dto.Customers)
            {
                if (tmpDto.District != null && tmpDto.District.ID != null && tmpDto.District.ID.ToString() != string.Empty)
                {
                    if (tmpDto.Status != DTOStatus.Deleted)
                    {
                        string[] tmpCode = tmpDto.District.InId.Split('_');
                        if (tmpCode.Length != 0 && tmpCode.Length > 1)
                        {
                            foreach (SalesPromotionCustomerDTO tdto in dto.Customers)
                            {
                                if (tdto.Status != DTOStatus.Deleted)
                                {
                                    // A non-deleted line without a usable district ends the whole
                                    // method, so later lines are not compared.
                                    if (tdto.District == null || tdto.District.ID == null) return;
                                    if (tdto.District.ID.ToString() == string.Empty) return;
                                    if (tdto.Status != DTOStatus.Deleted)
                                    {
                                        for (int i = 0; i < tmpCode.Length - 1; i++)
                                        {
                                            if (tmpCode[i] == tdto.District.ID.ToString())
                                            {
                                                // The matching line's district name goes first, and
                                                // the checked line's district name second.
                                                string s = string.Format(ResourceHelper.GetResourceValue("PR", "PR_SalesPromotion_00044"), tdto.District.Name, tmpDto.District.Name);
                                                throw new BusinessException("PR_SalesPromotion_00045", s);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion
    }
}
