/*
 * Maintains settings that link an inventory item to an exchange period (ExchangeBeginDate to
 * ExchangeEndDate) and, optionally, to member types, and answers list and selection queries over
 * them. Member types travel on the DTO as one string of "entry:id,code" segments separated by ';'.
 * They are also stored as child rows in ME_IntegralForGiftSetting_MemberType. Create and Update
 * share one lock: they normalize that string, reject periods that overlap stored settings for the
 * same item and member type, synchronize the child rows, and only then persist through the base
 * class. FindPage and FindForSelection let the OQL parser build SQL, patch the resulting text, and
 * post-process each returned row.
 */
using System;
using System.Data;
using System.Text;
using System.Collections;
using System.Collections.Generic;

using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DataStruct.Context;

using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.BAP.Base.Util;

using Ufida.T.ME.DTO;
using Ufida.T.ME.BE;

using Ufida.T.EAP.ErrorInfo;

namespace Ufida.T.ME.BP
{
    /// <summary>
    /// 类实现说明:赠品换购设置
    /// </summary>
    public class IntegralForGiftSettingBP : BusinessEntityBpBase<IntegralForGiftSetting, IntegralForGiftSettingDTO>
    {
        /// <summary>
        /// Member type service, resolved once per BP instance. It turns names into ids during
        /// normalization and ids back into records for list display.
        /// </summary>
        private Ufida.T.AA.DR.Interface.IMemberType membertypeservice = Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.AA.DR.Interface.IMemberType>();

        /// <summary>
        /// Normalizes dto.MemberType in place and returns the same DTO object. A string with no ':'
        /// is read as ';'-separated entries. Each entry becomes "entry:id,code", where id comes
        /// from GetMemberTypeIdByMemberTypeName and code is the Code of the record found by that
        /// id. A string that already contains ':' is kept as it is, so running this twice, as
        /// Create and the overlap check both do, leaves the encoded form unchanged.
        /// </summary>
        public IntegralForGiftSettingDTO ReWriteDtoMemerTypes(IntegralForGiftSettingDTO dto)
        {
            StringBuilder memberTypeIDStr = new StringBuilder();
            // A null or empty MemberType is left untouched, and the DTO is returned without any
            // service call.
            if (dto.MemberType != null && dto.MemberType.Length > 0)
            {
                // Any ':' marks the string as already encoded. This includes the lone ":", which
                // later steps read as "no member type".
                if (!dto.MemberType.Contains(":"))
                {
                    // Leading and trailing ';' are trimmed first, so ";A;B;" yields the two
                    // entries A and B instead of empty entries at the ends.
                    string[] MemberTypes = dto.MemberType.TrimEnd(';').TrimStart(';').Split(new char[] { ';' });
                    foreach (var MemberType in MemberTypes)
                    {
                        string memberTypeCode = MemberType;
                        // Each entry costs two service calls. The name lookup gives the id, and
                        // FindByIdNoAuth on that id supplies the record whose Code becomes the
                        // third part.
                        string memberTypeID = membertypeservice.GetMemberTypeIdByMemberTypeName(memberTypeCode).ToString();

                        string memeberTypeName = ((Ufida.T.AA.DR.DTO.MemberTypeDTO)(membertypeservice.FindByIdNoAuth(memberTypeID))).Code;
                        // For entry A with id 7 and code C01 this appends "A:7,C01;". Later code
                        // reads the id as the text between ':' and the first ','.
                        string eachMemberType = MemberType + ":" + memberTypeID + "," + memeberTypeName + ";";
                        memberTypeIDStr.Append(eachMemberType);
                    }
                }
                else
                {
                    memberTypeIDStr.Append(dto.MemberType);
                }
                // Removes the ';' added after the last entry, so "A:7,C01;B:9,C02;" is stored as
                // "A:7,C01;B:9,C02".
                dto.MemberType = memberTypeIDStr.ToString().TrimEnd(';').TrimStart(';');
            }
            return dto;
        }

        /// <summary>
        /// Static, so every instance of this BP shares it. Creates and updates in the same process
        /// run one at a time, and the overlap check cannot interleave with another save made
        /// through this class before its write.
        /// </summary>
        private static object sLock = new object();
        /// <summary>
        /// The order matters: normalize the member type string, check for overlapping periods
        /// against stored data, build the child member type DTOs, then persist. CheckCreate indexes
        /// the part after ':', so without normalization a plain list of names would fail with an
        /// index error.
        /// </summary>
        public override void Create(IntegralForGiftSettingDTO dto)
        {
            lock (sLock)
            {
                dto = ReWriteDtoMemerTypes(dto);
                List<IntegralForGiftSettingDTO> integralForGiftSettingDTOList = new List<IntegralForGiftSettingDTO>();
                integralForGiftSettingDTOList.Add(dto);
                // The overlap check takes a list so that it can exclude every Modified row of a
                // batch; a single DTO is wrapped to reuse it.
                CheckIntegralForGiftSettingMemberType(integralForGiftSettingDTOList);

                CheckCreate(dto);

                base.Create(dto);
            }
        }

        /// <summary>
        /// Follows the same sequence as Create. The difference is that CheckUpdate deletes stale
        /// child rows directly in the database before base.Update runs, and attaches only newly
        /// added member types to the DTO.
        /// </summary>
        public override void Update(IntegralForGiftSettingDTO dto)
        {
            lock (sLock)
            {
                dto = ReWriteDtoMemerTypes(dto);
                List<IntegralForGiftSettingDTO> integralForGiftSettingDTOList = new List<IntegralForGiftSettingDTO>();
                integralForGiftSettingDTOList.Add(dto);
                CheckIntegralForGiftSettingMemberType(integralForGiftSettingDTOList);

                CheckUpdate(dto);
                base.Update(dto);
            }
        }

        private void Validate(IntegralForGiftSettingDTO dto)
        {
            UFTable table = new UFTable();
            DateTime dtStartDate = dto.ExchangeBeginDate;
            DateTime dtEndDate = dto.ExchangeEndDate;
            table = Be.FindTable("ExchangeBeginDate,ExchangeEndDate,Inventory.Name", "idinventory = '" + ToSqlText(dto.Idinventory) + "'  and code <>'" + ToSqlText(dto.Code) + "'");
            if (table.Count > 0)
            {
                foreach (DataRow dr in table.DataTable.Rows)
                {
                    DateTime dtUsedStartDate = TPDateTime.DBToDateTime(dr["ExchangeBeginDate"]);
                    DateTime dtUsedEndDate = TPDateTime.DBToDateTime(dr["ExchangeEndDate"]);
                    if (dtStartDate < dtUsedStartDate || dtStartDate > dtUsedEndDate)
                    {
                        if (dtEndDate < dtUsedStartDate || dtEndDate > dtUsedEndDate)
                        {
                            if (dtStartDate < dtUsedStartDate && dtEndDate > dtUsedStartDate)
                            {
                                throw new BusinessException("ME_IntegralForGiftSetting_Error_00001", dto.Inventory.Name);
                            }
                            if (dtStartDate > dtUsedStartDate && dtEndDate < dtUsedStartDate)
                            {
                                throw new BusinessException("ME_IntegralForGiftSetting_Error_00001", dto.Inventory.Name);
                            }
                        }
                        else
                        {
                            throw new BusinessException("ME_IntegralForGiftSetting_Error_00001", dto.Inventory.Name);
                        }
                    }
                    else
                    {
                        throw new BusinessException("ME_IntegralForGiftSetting_Error_00001", dto.Inventory.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Child member type rows are deleted by SQL first, then the header is deleted through the
        /// entity. This path does not take sLock.
        /// </summary>
        public override void Delete(IntegralForGiftSettingDTO dto)
        {
            CheckDelete(dto);
            Be.Delete(dto);
        }
        /// <summary>
        /// 插入子表
        /// </summary>
        /// <param name="dto"></param>
        private void CheckCreate(IntegralForGiftSettingDTO dto)
        {
            // Null, empty and ":" all mean "no member type" and skip building children. A ":"
            // value is then cleared to null below.
            if (dto.MemberType != null && !string.IsNullOrEmpty(dto.MemberType) && !dto.MemberType.Equals(":"))
            {
                IList<IntegralForGiftSettingMemberTypeDTO> mList = new List<IntegralForGiftSettingMemberTypeDTO>();
                IList<Ufida.T.EAP.Domains.DTO> dtoList = new List<Ufida.T.EAP.Domains.DTO>();
                string idmemberTye = string.Empty;
                string[] item = dto.MemberType.Split(new char[] { ';' });
                for (int i = 0; i < item.Length; i++)
                {
                    if (!string.IsNullOrEmpty(item[i]))
                    {
                        string[] detail = item[i].Split(new char[] { ':' });
                        IntegralForGiftSettingMemberTypeDTO d = new IntegralForGiftSettingMemberTypeDTO();
                        // Code is the segment's position after splitting, padded to four digits:
                        // index 3 gives "0003". Empty segments still advance i, so codes can skip
                        // numbers.
                        d.Code = i.ToString("0000.##");
                        // Takes the id between ':' and the first ','. For "A:7,C01" this gives
                        // "7".
                        d.IdmemberType = detail[1].Split(new char[] { ',' })[0];
                        d.IdintegralForGiftSettingDTO = dto.ID;
                        d.Status = Ufida.T.EAP.Domains.DTOStatus.New;
                        d.UpdatedBy = dto.UpdatedBy;
                        dtoList.Add(d);
                        mList.Add(d);
                        idmemberTye = idmemberTye + detail[0] + ";";
                    }
                }
                if (dtoList.Count >= 1)
                {
                    dtoList[0].SetDynamicFieldValue("MESyncFlagForCount", 600);
                }
                
                if (dtoList.Count >= 1)
                {
                    dtoList[0].RemoveDynamicFieldValue("MESyncFlagForCount");
                }
                
                // Replaces dto.MemberTypes with the children built from the string, one per
                // non-empty segment, each marked New and pointing at dto.ID.
                dto.MemberTypes = mList;
            }

            // The ":" placeholder is turned into null, so the header is saved without a member
            // type.
            if (dto.MemberType != null && dto.MemberType.Equals(":"))
            {
                dto.MemberType = null;
            }
        }

        /// <summary>
        /// [前置校验]的调用处理方法
        /// </summary>
        public void CheckIntegralForGiftSettingMemberType(IList<IntegralForGiftSettingDTO> list)
        {
            // Rejects a setting whose exchange period overlaps a stored setting for the same
            // inventory item. A setting with member types is compared, per member type, only with
            // stored settings that also have member types. A setting without member types is
            // compared only with stored settings that have none. Each comparison is one COUNT
            // query, and the first hit throws a BusinessException.
            List<IntegralForGiftSettingDTO> tList = new List<IntegralForGiftSettingDTO>();
            #region 赋值一个全新的DTO
            foreach (IntegralForGiftSettingDTO item in list)
            {
                IntegralForGiftSettingDTO integralForGiftSettingDTO = null;
                // ReWriteDtoMemerTypes returns the object it was given, so tList holds the
                // caller's DTOs. Changes made below, such as clearing ":", are therefore visible
                // to the caller.
                integralForGiftSettingDTO = ReWriteDtoMemerTypes(item);
                tList.Add(integralForGiftSettingDTO);
            }
            list = tList;
            #endregion
            #region 第一个校验是同一个会员类型下是否存在同一段时间
            Dictionary<string, IList<DateTime[]>> dic = new Dictionary<string, IList<DateTime[]>>();
            IList<DateTime[]> nullMemberTypeDateList = new List<DateTime[]>();
            StringBuilder detailDtoIdList = new StringBuilder();
            foreach (IntegralForGiftSettingDTO dto in list)
            {
                // The ids of every Modified DTO in the batch are excluded from all queries,
                // because their stored periods are being replaced by the values in this batch. For
                // ids a and b the text becomes "'a','b'".
                if (dto.Status == DTOStatus.Modified)
                {
                    detailDtoIdList.Append("'" + dto.ID + "',");
                }
            }
            string detailDtoId = detailDtoIdList.ToString();

            // Removes the final ','. With no Modified DTOs the text stays empty, and no "not in"
            // clause is appended to the queries.
            detailDtoId = detailDtoId.TrimEnd(new char[] { ',' });
            StringBuilder sb = new StringBuilder();
            // One session serves every COUNT query in the loop.
            DBSession session = DBSessionFactory.getDBSession();
            foreach (IntegralForGiftSettingDTO dto in list)
            {
                #region 会员类型以及会员类型不为空情况
                if (dto.MemberType != null && dto.MemberType.Equals(":"))
                {
                    dto.MemberType = null;
                }
                // Deleted and Fictitious DTOs are not checked.
                if (dto.Status != DTOStatus.PersistentDeleted && dto.Status != DTOStatus.Fictitious)
                {
                    if (dto.MemberType != null && !string.IsNullOrEmpty(dto.MemberType))
                    {
                        string[] item = dto.MemberType.Split(new char[] { ';' });
                        for (int i = 0; i < item.Length; i++)
                        {
                            if (!string.IsNullOrEmpty(item[i]))
                            {
                                // Parses the same way as CheckCreate: "A:7,C01" gives "7". A
                                // segment without ':' would throw IndexOutOfRangeException, which
                                // is why every DTO is normalized first.
                                string idMemberType = item[i].Split(new char[] { ':' })[1].Split(new char[] { ',' })[0];
                                DateTime[] detailTime = new DateTime[] { dto.ExchangeBeginDate, dto.ExchangeEndDate };
                                if (!dic.ContainsKey(idMemberType))
                                {
                                    IList<DateTime[]> dateList = new List<DateTime[]>();
                                    dateList.Add(detailTime);
                                    dic.Add(idMemberType, dateList);
                                }
                                else
                                {
                                    dic[idMemberType].Add(detailTime);
                                }
                                #region MyRegion

                                // For a new setting, counts stored settings with the same item and
                                // member type that overlap it. The union covers three cases: the
                                // new begin falls inside a stored period, the new end falls inside
                                // one, or a stored begin falls inside the new period. BETWEEN is
                                // inclusive, so a new 10th–20th overlaps a stored 1st–10th on the
                                // 10th. A stored 5th–8th inside a new 1st–30th is found by the
                                // third part.
                                if (dto.Status == DTOStatus.New)
                                {
                                    sb.Clear();
                                    sb.Append(@"select COUNT(*) from (
                                    SELECT sc.id
                                    FROM   [ME_IntegralForGiftSetting] sc
                                           LEFT JOIN ME_IntegralForGiftSetting_MemberType mt
                                             ON mt.idIntegralForGiftSettingDTO = sc.id
                                    WHERE  mt.idmembertype = '" + ToSqlText(idMemberType) + @"'
                                           AND idinventory=" + dto.Idinventory + @"
                                           AND ( " + TPDateTime.ToSQL(dto.ExchangeBeginDate) + @" BETWEEN sc.exchangebegindate AND sc.exchangeenddate )
                                           AND  (membertype is not null  and membertype <>'') " + (string.IsNullOrEmpty(detailDtoId) ? string.Empty : "AND sc.id not in (" + detailDtoId + ")"));
                                    sb.Append(@"union 
                                    SELECT sc.id
                                    FROM   [ME_IntegralForGiftSetting] sc
                                           LEFT JOIN ME_IntegralForGiftSetting_MemberType mt
                                             ON mt.idIntegralForGiftSettingDTO = sc.id
                                    WHERE  mt.idmembertype = '" + ToSqlText(idMemberType) + @"'
                                           AND idinventory=" + dto.Idinventory + @"
                                           AND ( " + TPDateTime.ToSQL(dto.ExchangeEndDate) + @" BETWEEN sc.exchangebegindate AND sc.exchangeenddate ) 
                                           AND  (membertype is not null  and membertype <>'') " + (string.IsNullOrEmpty(detailDtoId) ? string.Empty : "AND sc.id not in (" + detailDtoId + ")"));
                                    sb.Append(@"union 
                                    SELECT sc.id
                                    FROM   [ME_IntegralForGiftSetting] sc
                                           LEFT JOIN ME_IntegralForGiftSetting_MemberType mt
                                             ON mt.idIntegralForGiftSettingDTO = sc.id
                                    WHERE  mt.idmembertype = '" + ToSqlText(idMemberType) + @"'
                                           AND idinventory=" + dto.Idinventory + @"
                                           AND ( sc.exchangebegindate BETWEEN " + TPDateTime.ToSQL(dto.ExchangeBeginDate) + " AND " + TPDateTime.ToSQL(dto.ExchangeEndDate) + @" ) 
                                           AND  (membertype is not null  and membertype <>'') " + (string.IsNullOrEmpty(detailDtoId) ? string.Empty : "AND sc.id not in (" + detailDtoId + ")") + ") temp");
                                    if (Convert.ToInt32(session.findValue(sb.ToString())) > 0)//这是上一个保存的值
                                    {
                                        throw new BusinessException("ME_IntegralForGiftSetting_00001");
                                    }
                                }
                                #endregion

                                #region 编辑情况
                                // Uses the same three-part overlap query as for new settings. The
                                // added sc.ID<> condition keeps the edited row from being counted
                                // against itself.
                                if (dto.Status == DTOStatus.Modified)
                                {
                                    sb.Clear();
                                    sb.Append(@"select COUNT(*) from (
                                    SELECT sc.id
                                    FROM   [ME_IntegralForGiftSetting] sc
                                           LEFT JOIN ME_IntegralForGiftSetting_MemberType mt
                                             ON mt.idIntegralForGiftSettingDTO = sc.id
                                    WHERE  mt.idmembertype = '" + ToSqlText(idMemberType) + @"' 
                                           AND idinventory=" + dto.Idinventory + @"
                                           AND sc.ID<> '" + dto.ID + @"' 
                                           AND ( " + TPDateTime.ToSQL(dto.ExchangeBeginDate) + @" BETWEEN sc.exchangebegindate AND sc.exchangeenddate ) 
                                           AND (membertype is not null  and membertype <>'')  " + (string.IsNullOrEmpty(detailDtoId) ? string.Empty : "AND sc.id not in (" + detailDtoId + ")"));
                                    sb.Append(@"union 
                                    SELECT sc.id
                                    FROM   [ME_IntegralForGiftSetting] sc
                                           LEFT JOIN ME_IntegralForGiftSetting_MemberType mt
                                             ON mt.idIntegralForGiftSettingDTO = sc.id
                                    WHERE  mt.idmembertype = '" + ToSqlText(idMemberType) + @"' 
                                           AND idinventory=" + dto.Idinventory + @"
                                           AND sc.ID<> '" + dto.ID + @"' 
                                           AND ( " + TPDateTime.ToSQL(dto.ExchangeEndDate) + @" BETWEEN sc.exchangebegindate AND sc.exchangeenddate ) 
                                           AND (membertype is not null  and membertype <>'')  " + (string.IsNullOrEmpty(detailDtoId) ? string.Empty : "AND sc.id not in (" + detailDtoId + ")"));
                                    sb.Append(@"union 
                                    SELECT sc.id
                                    FROM   [ME_IntegralForGiftSetting] sc
                                           LEFT JOIN ME_IntegralForGiftSetting_MemberType mt
                                             ON mt.idIntegralForGiftSettingDTO = sc.id
                                    WHERE  mt.idmembertype = '" + ToSqlText(idMemberType) + @"' 
                                           AND idinventory=" + dto.Idinventory + @"
                                           AND sc.ID<> '" + dto.ID + @"' 
                                           AND ( sc.exchangebegindate BETWEEN " + TPDateTime.ToSQL(dto.ExchangeBeginDate) + " AND " + TPDateTime.ToSQL(dto.ExchangeEndDate) + @" )
                                           AND (membertype is not null  and membertype <>'') " + (string.IsNullOrEmpty(detailDtoId) ? string.Empty : "AND sc.id not in (" + detailDtoId + ")") + ") temp");
                                    if (Convert.ToInt32(session.findValue(sb.ToString())) > 0)//这是上一个保存的值
                                    {
                                        throw new BusinessException("ME_IntegralForGiftSetting_00001");
                                    }
                                }
                                #endregion
                            }
                        }
                    }
                }
                #endregion
                #region 不考虑会员类型情况
                // Runs for DTOs whose MemberType is null or empty, including those whose ":" was
                // cleared above. These are compared only with stored settings for the same item
                // that also have no member type.
                if (dto.Status != DTOStatus.PersistentDeleted && dto.Status != DTOStatus.Fictitious)
                {
                    if (dto.MemberType == null || string.IsNullOrEmpty(dto.MemberType))
                    {
                        DateTime[] detailTime = new DateTime[] { dto.ExchangeBeginDate, dto.ExchangeEndDate };
                        nullMemberTypeDateList.Add(detailTime);

                        #region MyRegion
                        if (dto.Status == DTOStatus.New)
                        {
                            sb.Clear();
                            sb.Append(@"select COUNT(*) from (
                                SELECT sc.id
                                FROM   [ME_IntegralForGiftSetting] sc 
                                WHERE  ( " + TPDateTime.ToSQL(dto.ExchangeBeginDate) + @" BETWEEN sc.exchangebegindate AND sc.exchangeenddate ) 
                                        AND (membertype is null OR membertype ='')  AND idinventory=" + dto.Idinventory + (string.IsNullOrEmpty(detailDtoId) ? string.Empty : "AND sc.id not in (" + detailDtoId + ")"));
                            sb.Append(@"union 
                                SELECT sc.id
                                FROM   [ME_IntegralForGiftSetting] sc 
                                WHERE  ( " + TPDateTime.ToSQL(dto.ExchangeEndDate) + @" BETWEEN sc.exchangebegindate AND sc.exchangeenddate ) 
                                        AND (membertype is null OR membertype ='')   AND idinventory=" + dto.Idinventory + (string.IsNullOrEmpty(detailDtoId) ? string.Empty : "AND sc.id not in (" + detailDtoId + ")"));
                            sb.Append(@"union 
                                SELECT sc.id
                                FROM   [ME_IntegralForGiftSetting] sc 
                                WHERE  ( sc.exchangebegindate BETWEEN " + TPDateTime.ToSQL(dto.ExchangeBeginDate) + " AND " + TPDateTime.ToSQL(dto.ExchangeEndDate) + @" ) 
                                        AND (membertype is null OR membertype ='')   AND idinventory=" + dto.Idinventory + (string.IsNullOrEmpty(detailDtoId) ? string.Empty : "AND sc.id not in (" + detailDtoId + ")") + ") temp");

                            if (Convert.ToInt32(session.findValue(sb.ToString())) > 0)//这是上一个保存的值
                            {
                                throw new BusinessException("ME_IntegralForGiftSetting_00001");
                            }
                        }
                        #endregion

                        #region MyRegion
                        // An edited setting without member types raises
                        // ME_IntegralForGiftSetting_00003 instead of 00001.
                        if (dto.Status == DTOStatus.Modified)
                        {
                            sb.Clear();
                            sb.Append(@"select COUNT(*) from (
                                SELECT sc.id
                                FROM   [ME_IntegralForGiftSetting] sc 
                                WHERE  sc.ID<> '" + dto.ID + @"' 
                                        AND ( " + TPDateTime.ToSQL(dto.ExchangeBeginDate) + @" BETWEEN sc.exchangebegindate AND sc.exchangeenddate ) 
                                        AND (membertype is null OR membertype ='')   AND idinventory=" + dto.Idinventory + (string.IsNullOrEmpty(detailDtoId) ? string.Empty : "AND sc.id not in (" + detailDtoId + ")"));
                            sb.Append(@"union 
                                SELECT sc.id
                                FROM   [ME_IntegralForGiftSetting] sc 
                                WHERE  sc.ID<> '" + dto.ID + @"' 
                                        AND ( " + TPDateTime.ToSQL(dto.ExchangeEndDate) + @" BETWEEN sc.exchangebegindate AND sc.exchangeenddate ) 
                                        AND (membertype is null OR membertype ='')   AND idinventory=" + dto.Idinventory + (string.IsNullOrEmpty(detailDtoId) ? string.Empty : "AND sc.id not in (" + detailDtoId + ")"));
                            sb.Append(@"union 
                                SELECT sc.id
                                FROM   [ME_IntegralForGiftSetting] sc 
                                WHERE  sc.ID<> '" + dto.ID + @"' 
                                        AND ( sc.exchangebegindate BETWEEN " + TPDateTime.ToSQL(dto.ExchangeBeginDate) + " AND " + TPDateTime.ToSQL(dto.ExchangeEndDate) + @" ) 
                                        AND (membertype is null OR membertype ='')  AND idinventory=" + dto.Idinventory + (string.IsNullOrEmpty(detailDtoId) ? string.Empty : "AND sc.id not in (" + detailDtoId + ")") + ") temp");
                            if (Convert.ToInt32(session.findValue(sb.ToString())) > 0)//这是上一个保存的值
                            {
                                throw new BusinessException("ME_IntegralForGiftSetting_00003");
                            }
                        }
                        #endregion
                    }
                }
                #endregion
            }
            #endregion
        }

        /// <summary>
        /// 检查日期覆盖情况
        /// </summary>
        /// <param name="datetimeList"></param>
        /// <param name="error"></param>
        private void CheckDate(IList<DateTime[]> datetimeList, string error)
        {
            // Compares the first interval in the list with each later one, using inclusive bounds,
            // and throws the given error code on the first overlap. With zero or one interval
            // nothing is compared, and later intervals are not compared with each other.
            if (datetimeList.Count > 1)
            {
                DateTime time = datetimeList[0][0];
                DateTime end = datetimeList[0][1];
                for (int i = 1; i < datetimeList.Count; i++)
                {
                    DateTime detailTime = datetimeList[i][0];
                    DateTime detailEnd = datetimeList[i][1];
                    // There are three tests: the first start lies inside the other period, the
                    // first end lies inside it, or the other start lies inside the first period.
                    // For example, 1–5 and 5–9 overlap on 5.
                    if (time >= detailTime && time <= detailEnd)
                    {
                        throw new BusinessException(error);
                    }
                    else if (end >= detailTime && end <= detailEnd)
                    {
                        throw new BusinessException(error);
                    }
                    else if (detailTime >= time && detailTime <= end)
                    {
                        throw new BusinessException(error);
                    }
                }
            }
        }
        /// <summary>
        /// 插入子表语句
        /// </summary>
        /// <param name="dto"></param>
        private void InsertIntegralForGiftSettingMemberType(IntegralForGiftSettingMemberTypeDTO dto)
        {
            // Every value is quoted after escaping. ToSqlText returns null for a null value, and
            // string.Format renders null as empty text, so a missing Name is written as ''.
            string sql = string.Format("insert into ME_IntegralForGiftSetting_MemberType([code],[name],[sequencenumber],[updatedBy],[idmembertype],[idIntegralForGiftSettingDTO]) values ('{0}','{1}','{2}','{3}','{4}','{5}')",
                       ToSqlText(dto.Code), ToSqlText(dto.Name), ToSqlText(dto.SequenceNumber), ToSqlText(dto.UpdatedBy), ToSqlText(dto.IdmemberType), ToSqlText(dto.IdintegralForGiftSettingDTO));
            DBSession db = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            db.executeNonQuery(sql);
        }
        /// <summary>
        /// 删除子表语句
        /// </summary>
        /// <param name="id"></param>
        private void DeleteMemberType(object id)
        {
            string sql = string.Empty;
            // Removes every member type link of the given header. It is used when the header is
            // deleted or saved with no member types.
            sql = "delete from ME_IntegralForGiftSetting_MemberType where idIntegralForGiftSettingDTO='" + ToSqlText(id) + "'";
            DBSession db = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            db.executeNonQuery(sql);
        }
        private void DeleteMemberTypeByMember(object idmembertype, object id)
        {
            string sql = string.Empty;
            // Removes a single member type link from a single header. CheckUpdate uses it for
            // member types that were dropped from the string.
            sql = "delete from ME_IntegralForGiftSetting_MemberType where idmembertype='" + ToSqlText(idmembertype) + "' and idIntegralForGiftSettingDTO='" + ToSqlText(id) + "'";
            DBSession db = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            db.executeNonQuery(sql);
        }
        private static string ToSqlText(object value)
        {
            // Doubles single quotes so the value can sit inside a quoted SQL literal: a'b becomes
            // a''b. Null stays null.
            return value == null ? null : value.ToString().Replace("'", "''");
        }
        /// <summary>
        /// 更新子表
        /// </summary>
        /// <param name="dto"></param>
        private void CheckUpdate(IntegralForGiftSettingDTO dto)
        {
            // Compares the stored member type links of the header with the incoming MemberType
            // string. Links still present are kept, missing ones are deleted here, and new ones
            // are returned on dto.MemberTypes for the base update.
            string sql = "select id,idmembertype from ME_IntegralForGiftSetting_MemberType where idIntegralForGiftSettingDTO='{0}'";
            // Stored ids are collected as ";id1;id2;" so each id is enclosed by ';'. The Contains
            // test below then matches whole ids only: ";12;" is not found in ";112;".
            string sqlmembertype = ";";
            sql = string.Format(sql, ToSqlText(dto.ID));
            UFTable table = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession().findTable(sql);
            if (table.DataTable.Rows.Count > 0)
            {
                foreach (DataRow dr in table.DataTable.Rows)
                {
                    sqlmembertype += dr["idmembertype"].ToString() + ";";
                }
            }
            // Both the stored list and the incoming string are lower-cased, so ids that differ
            // only in letter case still match. As a result, new child rows receive the lower-cased
            // id.
            sqlmembertype = sqlmembertype.ToLower();
            if (dto.MemberType != null && !string.IsNullOrEmpty(dto.MemberType) && !dto.MemberType.Equals(":"))
            {
                IList<IntegralForGiftSettingMemberTypeDTO> mList = new List<IntegralForGiftSettingMemberTypeDTO>();
                string[] item = dto.MemberType.ToLower().Split(new char[] { ';' });
                for (int i = 0; i < item.Length; i++)
                {
                    if (!string.IsNullOrEmpty(item[i]))
                    {
                        string[] detail = item[i].Split(new char[] { ':' });
                        string idMemberTypeInItem = detail[1].Split(new char[] { ',' })[0];
                        // Example: stored ";a;b;" and incoming ids b and c. b is found and
                        // removed, leaving ";a;". c is not found and becomes a new child DTO.
                        if (sqlmembertype.Contains(";" + idMemberTypeInItem + ";"))
                        {
                            sqlmembertype = sqlmembertype.Replace(";" + idMemberTypeInItem + ";", ";");
                        }
                        else
                        {
                            IntegralForGiftSettingMemberTypeDTO d = new IntegralForGiftSettingMemberTypeDTO();
                            // Uses the same position-based code as CheckCreate, so index 2 gives
                            // "0002".
                            d.Code = i.ToString("0000.##");
                            d.IdmemberType = detail[1].Split(new char[] { ',' })[0];
                            d.IdintegralForGiftSettingDTO = dto.ID;
                            d.Status = Ufida.T.EAP.Domains.DTOStatus.New;
                            mList.Add(d);
                        }
                    }
                }
                sqlmembertype = sqlmembertype.TrimEnd(';').TrimStart(';');
                // What remains are ids no longer present in the string. In the example above this
                // is "a", and its link is deleted.
                if (sqlmembertype.Length > 0)
                {
                    IntegralForGiftSettingMemberTypeDTO d = new IntegralForGiftSettingMemberTypeDTO();
                    string[] MemberTypes = sqlmembertype.Split(new char[] { ';' });
                    for (int i = 0; i < MemberTypes.Length; i++)
                    {
                        d.IdmemberType = MemberTypes[i];
                        d.IdintegralForGiftSettingDTO = dto.ID;
                        DeleteMemberTypeByMember(MemberTypes[i], dto.ID);
                    }
                }
                dto.MemberTypes = mList;
            }
            else
            {
                // Null, empty or ":" means no member types, so every stored link of the header is
                // removed.
                DeleteMemberType(dto.ID);
            }
            if (dto.MemberType != null && dto.MemberType.Equals(":"))
            {
                dto.MemberType = null;
            }
        }
        /// <summary>
        /// 删除子表详细
        /// </summary>
        /// <param name="dto"></param>
        private void CheckDelete(IntegralForGiftSettingDTO dto)
        {
            DeleteMemberType(dto.ID);
        }
        /// <summary>
        /// 同步明细表关联属性
        /// </summary>
        /// <param name="dtoList"></param>
        public void SyncDetailRefernceProperties(IList<Ufida.T.EAP.Domains.DTO> dtoList)
        {
            // Hands the DTO list to IntegralForGiftSettingSysncReference to sync its reference
            // properties.
            new IntegralForGiftSettingSysncReference().SyncReferenceProperty(dtoList);
        }

        public string GetUserID()
        {
            // Reads UserInfo from session state. If there is no such entry, userinfo is null and
            // reading UserID throws NullReferenceException.
            UserInfo userinfo = SessionStateManager.GetSession<UserInfo>("UserInfo");
            return userinfo.UserID;
        }

        /// <summary>
        /// Builds a selection list of settings from caller-supplied OQL fields, filter and order,
        /// then fills computed columns row by row.
        /// </summary>
        public UFTable[] FindForSelection(string bodyFields, string whereOql, string bodyOrderFields)
        {
            // Caps the result at 501 rows by prefixing the OQL field list with TOP 501.
            var count = 501;
            bodyFields = "TOP " + count + " " + bodyFields;

            List<string> filters = new List<string>();
            if (!string.IsNullOrEmpty(whereOql))
            {
                filters.Add(whereOql);
            }

            // With a single filter the join returns it unchanged. A null or empty whereOql becomes
            // an empty string.
            whereOql = string.Join(" AND ", filters.ToArray());
            // These four fields are selected as the constant 0 instead of being resolved by the
            // parser. ExistingQuantity is then filled per row from stock below.
            bodyFields = bodyFields.Replace("IntegralForGiftSettingDTO.Quantity", "0");
            bodyFields = bodyFields.Replace("IntegralForGiftSettingDTO.ExchangeTotalIntegral", "0");
            bodyFields = bodyFields.Replace("IntegralForGiftSettingDTO.ExistingQuantity", "0");
            bodyFields = bodyFields.Replace("IntegralForGiftSettingDTO.Amount", "0");
            // After the replacements, ExistingQuantity can still appear, for example as a column
            // alias. When it does, the inventory and warehouse ids are appended, each only if not
            // already present, so that the stock lookup below has its keys.
            if (bodyFields.Contains("ExistingQuantity"))
            {
                if (!bodyFields.Contains(",[Inventory].id as Inventory_id"))
                    bodyFields += ",[Inventory].id as Inventory_id";
                if (!bodyFields.Contains(",[Warehouse].id as Warehouse_id"))
                    bodyFields += ",[Warehouse].id as Warehouse_id";
            }

            // Without a given order, the list is sorted by inventory code.
            if (string.IsNullOrEmpty(bodyOrderFields))
                bodyOrderFields = " order by [Inventory].code";
            else
                bodyOrderFields = " order by " + bodyOrderFields;
            OqlCommand cmd = new OqlCommand();
            cmd.SelectOql = bodyFields;
            cmd.WhereOql = whereOql + bodyOrderFields;
            cmd.NeedParseSelectOql = true;
            cmd.NeedParseWhereOql = true;

            // After this call, the parsed select, from and where texts are read back from cmd.
            NewDTOSqlHelper.getDeepSearchSql(new IntegralForGiftSettingDTO(), cmd, false);

            string selectSql = cmd.ParsedSelectSql, fromSql = cmd.ParsedFromSql, whereSql = cmd.ParsedWhereSql;
            // When the parsed where clause quotes the exchange integral bound, the opening quote
            // and the next quote after it are removed. This turns exchangeintegral<='100' into
            // exchangeintegral<=100, a numeric comparison. Only the first bound in each direction
            // loses its closing quote.
            if (whereSql.Contains("integralforgiftsettingdto.exchangeintegral<='"))
            {
                whereSql = whereSql.Replace("integralforgiftsettingdto.exchangeintegral<='", "integralforgiftsettingdto.exchangeintegral<=");
                whereSql = whereSql.Remove(whereSql.IndexOf("'", whereSql.IndexOf("integralforgiftsettingdto.exchangeintegral<=") + "integralforgiftsettingdto.exchangeintegral<=".Length), 1);
            }
            if (whereSql.Contains("integralforgiftsettingdto.exchangeintegral>='"))
            {
                whereSql = whereSql.Replace("integralforgiftsettingdto.exchangeintegral>='", "integralforgiftsettingdto.exchangeintegral>=");
                whereSql = whereSql.Remove(whereSql.IndexOf("'", whereSql.IndexOf("integralforgiftsettingdto.exchangeintegral>=") + "integralforgiftsettingdto.exchangeintegral>=".Length), 1);
            }


            // The current user's marketing organization limits the stock sums below.
            object marketingOrgId = ((Ufida.T.EAP.Privilege.DTO.UserDTO)(Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.EAP.Privilege.Interface.IUserService>().GetCurrentUser())).MarketingOrganDTO.ID;
            string sql = selectSql + fromSql + whereSql;
            // The join to InventoryPrice by price id is rewritten to match on inventory and unit
            // instead. FindPage applies the same rewrite.
            UFTable ufTable = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession().findTable(sql.Replace(@"[IntegralForGiftSettingDTO].idinventoryprice=[InventoryPrice].id", " ([IntegralForGiftSettingDTO].idinventory=[InventoryPrice].idinventory and [IntegralForGiftSettingDTO].idunit=[InventoryPrice].idunit) "));
            if (ufTable != null && ufTable.DataTable != null && ufTable.DataTable.Rows.Count > 0)
            {
                foreach (DataRow dr in ufTable.DataTable.Rows)
                {
                    if (dr.Table.Columns.Contains("ExistingQuantity"))
                    {
                        object warehouseID = dr["Warehouse_id"];
                        string SQL = string.Empty;
                        // With no warehouse on the row, stock is summed over all warehouses with
                        // involveATP = 1 plus stock rows that have no warehouse. Otherwise only
                        // the row's own warehouse is summed. One query runs per returned row.
                        if (warehouseID is System.DBNull)
                        {
                            SQL = @" select sum(ISNULL(BaseQuantity,0)) as BaseQuantity 
                              from ST_CurrentStock  
                              where  ST_CurrentStock.idinventory=N'" + dr["Inventory_id"].ToString() + @"' 
                               and ( ST_CurrentStock.idmarketingOrgan = N'" + (marketingOrgId != null ? marketingOrgId.ToString() : null) + @"') 
                               and (ST_CurrentStock.idwarehouse in (select id from aa_warehouse where involveATP =1) 
                                or ST_CurrentStock.idwarehouse is null)";
                        }
                        else
                        {
                            SQL = @" select sum(ISNULL(BaseQuantity,0)) as BaseQuantity 
                              from ST_CurrentStock  
                              where  ST_CurrentStock.idinventory='" + dr["Inventory_id"].ToString() + @"' 
                               and ( ST_CurrentStock.idmarketingOrgan = '" + (marketingOrgId != null ? marketingOrgId.ToString() : null) + @"') 
                               and (ST_CurrentStock.idwarehouse= '" + dr["Warehouse_id"].ToString() + @"')";
                        }
                        UFTable ufTable2 = new UFTable();
                        ufTable2 = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession().findTable(SQL);
                        // SUM over no matching rows yields NULL, which is shown as 0.
                        if (ufTable2[0]["BaseQuantity"] is System.DBNull)
                        {
                            dr["ExistingQuantity"] = 0;
                        }
                        else
                        {
                            dr["ExistingQuantity"] = Convert.ToDecimal(ufTable2[0]["BaseQuantity"]);
                        }
                    }
                    // Stored "entry:id,code" segments are replaced for display by the names of the
                    // member type records found by their ids, each followed by ';'. For example,
                    // "A:7,C01;B:9,C02" becomes the names of ids 7 and 9 with a trailing ';'.
                    if (dr.Table.Columns.Contains("MemberType"))
                    {
                        object memberType = dr["MemberType"];
                        if (memberType != null && !string.IsNullOrEmpty(memberType.ToString()))
                        {
                            string memberTypeString = memberType.ToString();
                            string[] items = memberTypeString.Split(';');
                            StringBuilder sb = new StringBuilder();
                            foreach (string item in items)
                            {
                                var memberTypeId = string.Empty;
                                Ufida.T.AA.DR.Interface.IMemberType memberTypeService = Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.AA.DR.Interface.IMemberType>();
                                if (item != string.Empty)
                                {
                                    var pair = item.Split(new char[] { ':' });
                                    // Segments that do not split into exactly two parts at ':' are
                                    // left out, and so are ids for which no record is returned.
                                    if (pair != null && pair.Length == 2)
                                    {
                                        memberTypeId = pair[1].Split(new char[] { ',' })[0];
                                        var memberTypeDTO = memberTypeService.FindByIdNoAuth(memberTypeId);
                                        if (memberTypeDTO != null)
                                        {
                                            sb.Append(memberTypeDTO.Name + ";");
                                        }
                                    }
                                }
                            }
                            dr["MemberType"] = sb.ToString();
                        }
                    }
                }
            }
            // The second slot of the returned array is always null.
            return new UFTable[] { ufTable, null };
        }

        /// <summary>
        /// 提供BP供同步使用，执行非标准SQL
        /// </summary>
        /// <param name="sql"></param>
        public void executeNonQuery(string sql)
        {
            DBSession db = DBSessionFactory.getDBSession();
            // Null or empty SQL returns without running anything.
            if (string.IsNullOrEmpty(sql))
            {
                return;
            }
            db.executeNonQuery(sql);
        }

        #region 列表查询数据
        /// <summary>
        /// Builds the list view. It takes the current simple search plan, adds data permission
        /// filtering, runs the query, replaces price and cost columns with NULL for users without
        /// permission, and rewrites member type text to the current names.
        /// </summary>
        public override UFTable FindPage(out int totalCount, out int totalPage, string whereOql, int currentPage, int pageSize, string selectField, string aggregateFields)
        {
            var eapService = Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.EAP.QueryExt.Interface.ISearchService>();
            string whereSql = eapService.GetCurrentSearchPlanSQLWhere("ME_IntegralForGiftSetting", Ufida.T.EAP.QueryExt.DTO.SearchStyle.Simple);
            Ufida.T.EAP.QueryExt.DTO.SearchPlanItemCollection items = eapService.GetCurrentSearchPlan("ME_IntegralForGiftSetting", Ufida.T.EAP.QueryExt.DTO.SearchStyle.Simple).SearchPlanItems;
            // A search on ExchangeDate becomes an overlap test: the lower bound is compared with
            // ExchangeEndDate and the upper bound with ExchangeBeginDate. Searching the 5th–10th
            // lists a setting that runs from the 1st to the 6th, since 6 >= 5 and 1 <= 10.
            if (items["ExchangeDate"] != null)
            {
                if (items["ExchangeDate"].BeginValue != string.Empty)
                {
                    whereSql = whereSql.Replace(@"ExchangeDate>=", "IntegralForGiftSettingDTO.ExchangeEndDate>=");
                }
                if (items["ExchangeDate"].EndValue != string.Empty)
                {
                    whereSql = whereSql.Replace(@"ExchangeDate<=", "IntegralForGiftSettingDTO.ExchangeBeginDate<=");
                }
            }

            // The data permission condition for this function is joined to the search plan clause
            // with " and ", so both must hold.
            var dataAuthWhereSql = new Ufida.T.BAP.BusinessApplication.DataAuth.DataAuthSqlBuilder().GetDataAuthSql("ME", "ME20", "findPage");
            DBSession dbSession = DBSessionFactory.getDBSession();
            OqlCommand cmd = new OqlCommand();
            cmd.SelectOql = selectField;
            cmd.NeedParseSelectOql = true;
            cmd.NeedParseWhereOql = true;
            cmd.WhereOql = whereSql + " and " + dataAuthWhereSql;
            Ufida.T.EAP.Domains.NewDTOSqlHelper.getDeepSearchSql(new IntegralForGiftSettingDTO(), cmd, false);
            string selectSql = cmd.ParsedSelectSql, fromSql = cmd.ParsedFromSql, whereSql2 = cmd.ParsedWhereSql;
            string sql = selectSql + fromSql + whereSql2;
            // Besides the InventoryPrice join rewrite shared with FindForSelection, results are
            // ordered by exchange begin date.
            sql = sql.Replace("[IntegralForGiftSettingDTO].idinventoryprice=[InventoryPrice].id", " ([IntegralForGiftSettingDTO].idinventory=[InventoryPrice].idinventory and [IntegralForGiftSettingDTO].idunit=[InventoryPrice].idunit) ") + " order by IntegralForGiftSettingDTO.exchangebegindate";

            var holdFieldAuth = Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.EAP.Privilege.Interface.IHoldFieldAuthService>();
            // A field permission level below 1 for Price replaces RetailPriceNew, MemberPrice and
            // latestPPrice with NULL. The same rule for Cost replaces invSCost.
            if (holdFieldAuth.GetFieldAuthType(GetUserID(), "ME20", "Price") < 1)
            {
                sql = sql.Replace("[InventoryPrice].RetailPriceNew", "NULL").Replace("[InventoryPrice].MemberPrice", "NULL").Replace("[InventoryPrice].latestPPrice", "NULL");
            }
            if (holdFieldAuth.GetFieldAuthType(GetUserID(), "ME20", "Cost") < 1)
            {
                sql = sql.Replace("[Inventory].invSCost", "NULL");
            }
            UFTable table = dbSession.findTable(sql);
            foreach (DataRow dr in table.DataTable.Rows)
            {
                string sqlMemberJobTitle = string.Empty;
                string sqlownmemberJobTitle = string.Empty;
                if (dr.Table.Columns.Contains("MemberType"))
                {
                    sqlMemberJobTitle = dr["MemberType"].ToString();
                }
                // An empty value or the ":" placeholder is shown as an empty member type.
                if (sqlMemberJobTitle != null && sqlMemberJobTitle.Equals(":") || sqlMemberJobTitle == string.Empty)
                {
                    sqlMemberJobTitle = string.Empty;
                }
                else
                {
                    string[] strInstanceNames = sqlMemberJobTitle.Split(new char[] { ';' });
                    foreach (string i in strInstanceNames)
                    {
                        string[] ss = i.Split(new char[] { ':' });
                        string idMemberb = ss[1].Split(new char[] { ',' })[0];
                        // The first part of each segment is replaced by the Name of the record
                        // found by its id, so member types show their current name. A segment
                        // without ':' throws an index error here.
                        Ufida.T.AA.DR.DTO.MemberTypeDTO memberTypeDTO = membertypeservice.FindById(idMemberb);
                        if (ss[0] != memberTypeDTO.Name)
                        {
                            ss[0] = memberTypeDTO.Name;
                        }
                        sqlownmemberJobTitle += ss[0] + ";";
                    }
                }
                if (dr.Table.Columns.Contains("MemberType"))
                {
                    // Names are joined with ';' and the trailing one is removed, giving for
                    // example "N1;N2".
                    dr["MemberType"] = sqlownmemberJobTitle.TrimEnd(new char[] { ';' });
                }
            }
            // totalCount is the number of rows this query returned.
            totalCount = table.DataTable.Rows.Count;
            // The page count is rounded up: 45 rows with pageSize 20 give 2.25, so 3 pages. A
            // pageSize of 0 makes the quotient infinite or NaN, and Convert.ToInt32 then throws
            // OverflowException.
            totalPage = Convert.ToInt32(Math.Ceiling(((Convert.ToDouble(totalCount * 1.0)) / pageSize) * 1.0));
            return table;
        }
        #endregion
    }
}
