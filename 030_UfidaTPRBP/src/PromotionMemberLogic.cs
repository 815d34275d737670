/*
 * Fills in the member-type part of a sales promotion. The promotion's MemberType text, or a single
 * default member type, becomes SalesPromotionMemberTypeDTO rows, and the resolved names are
 * written back into MemberType. New rows get their references filled by
 * SalesPromotionSysncReference, with the dynamic field PRSyncFlagForCount set on the first row
 * only for that call. Every public method leaves promotions whose PromotionType code is "10", "11"
 * or "12" untouched.
 */
using System;
using System.Collections; using System.Collections.Generic; using System.IO; using System.Linq; using System.Text.RegularExpressions; using Ufida.T.PR.DTO;
using Ufida.T.AA.DR.DTO;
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
    /// Stateless: all members are static and act only on the promotion passed in.
    /// </summary>
    public static class PromotionMemberLogic
    {
        /// <summary>
        /// 促销没有选择会员资格时候，保存会员资格为 非会员
        /// </summary>
        /// <param name="dto">促销DTO</param>
        public static void MemberUnEnable(SalesPromotionDTO dto)
        {
            if (dto.PromotionType.Code != "10"
                && dto.PromotionType.Code != "11"
                && dto.PromotionType.Code != "12")
            {

                // 确定会员资格的id，并且实例化关系dto
                var memberType = getMemberTypeList();
                // The default row gets Code "0000", the same code the first row gets in
                // SetMemberTypeList.
                IList<SalesPromotionMemberTypeDTO> memberTypeDTOList = new List<SalesPromotionMemberTypeDTO>();
                SalesPromotionMemberTypeDTO memberTypeDTO = new SalesPromotionMemberTypeDTO
                {
                    Code = "0000",
                    IdmemberType = memberType.ID,
                    IdsalesPromotionDTO = dto.ID,
                    Status = DTOStatus.New,
                };

                // 保存到生成的促销DTO上
                IList<DTO> list = new List<DTO>();
                list.Add(memberTypeDTO);
                // 刷新会员资格DTO属性
                SalesPromotionSysncReference sysncReference = new SalesPromotionSysncReference();
                // The flag is set just before the sync call and removed right after it, so the row
                // leaves this method without it.
                if (list.Count >= 1)
                {
                    list[0].SetDynamicFieldValue("PRSyncFlagForCount", 600);
                }
                sysncReference.SyncReferencePropertyForMemberType(list);
                if (list.Count >= 1)
                {
                    list[0].RemoveDynamicFieldValue("PRSyncFlagForCount");
                }

                memberTypeDTOList.Add(memberTypeDTO);
                dto.MemberType = memberType.Name;
                // MemberTypes is replaced by a collection holding only the new row. Rows already
                // on the promotion are not added to it, unlike in SetMemberTypeList, which keeps
                // them and marks them Deleted.
                dto.MemberTypes = memberTypeDTOList;
                dto.IsMemberIntegral = false;
            }
        }


        /// <summary>
        /// 在促销消息对象内赋值促销的MemberType
        /// </summary>
        /// <param name="dto">促销对象</param>
        public static void SetMemberTypeList(SalesPromotionDTO dto)
        {
            IList<SalesPromotionMemberTypeDTO> memberTypeDTOList = new List<SalesPromotionMemberTypeDTO>();
            IList<DTO> list = new List<DTO>();

            string tempCode = string.Empty;
            // When MemberType is empty nothing happens, so the existing rows and text are kept.
            if (dto.PromotionType.Code != "10"
                && dto.PromotionType.Code != "11"
                && dto.PromotionType.Code != "12"
                && !string.IsNullOrEmpty(dto.MemberType))
            {
                // 试图以；切分会员资格
                var memberTypeArray = dto.MemberType.TrimEnd(new char[] { ';' }).Split(';');
                for (int i = 0; i < memberTypeArray.Length; i++)
                {
                    // Only the first comma part of each entry is used. If it contains ':', the
                    // second ':'-separated piece is the member type id. Example:
                    // "a:7,x,Gold;9,y,Silver;" gives ids "7" and "9".
                    var strArray = memberTypeArray[i].Split(',');
                    var code = string.Empty;
                    if (strArray[0].Contains(':'))
                    {
                        code = strArray[0].Split(':')[1];
                    }
                    else
                    {
                        code = strArray[0];
                    }

                    // i.ToString("0000.##") gives "0000", "0001" and so on, numbering the rows
                    // from zero in text order.
                    SalesPromotionMemberTypeDTO memberDTO = new SalesPromotionMemberTypeDTO
                    {
                        Code = i.ToString("0000.##"),
                        IdmemberType = code,
                        IdsalesPromotionDTO = dto.ID,
                        Status = DTOStatus.New,
                    };
                    list.Add(memberDTO);
                    memberTypeDTOList.Add(memberDTO);
                }
                SalesPromotionSysncReference sysncReference = new SalesPromotionSysncReference();
                if (list.Count >= 1)
                {
                    list[0].SetDynamicFieldValue("PRSyncFlagForCount", 600);
                }
                sysncReference.SyncReferencePropertyForMemberType(list);
                if (list.Count >= 1)
                {
                    list[0].RemoveDynamicFieldValue("PRSyncFlagForCount");
                }
                // Names are read from the references the sync filled. A row whose MemberType
                // stayed null is left out of the new text, which ends with ';'.
                foreach (SalesPromotionMemberTypeDTO member in list.OfType<SalesPromotionMemberTypeDTO>())
                {
                    if (member.MemberType != null)
                        tempCode += member.MemberType.Name + ";";
                }
                //循环删除会员资格Dto
                foreach (SalesPromotionMemberTypeDTO memberTypeDTO in dto.MemberTypes)
                {

                    // Old rows stay in the collection after the new ones but are marked Deleted,
                    // so one list carries both the additions and the removals.
                    memberTypeDTO.Status = DTOStatus.Deleted;
                    memberTypeDTOList.Add(memberTypeDTO);
                }
                dto.MemberTypes = memberTypeDTOList;
                dto.MemberType = tempCode;
            }
        }

        /// <summary>
        /// 在促销消息对象内赋值促销的MemberType
        /// </summary>
        /// <param name="dto">促销对象</param>
        public static void SetMemberType(SalesPromotionDTO dto)
        {
            if (dto.PromotionType != null && dto.PromotionType.Code != "10"
                && dto.PromotionType.Code != "11"
                && dto.PromotionType.Code != "12")
            {
                var tempCode = string.Empty;
                // Expects a non-null MemberType whose ';'-separated entries each have at least
                // three comma parts, and keeps the third. Example: "7,x,Gold;9,y,Silver;" becomes
                // "Gold;Silver;".
                var memberTypeArray = dto.MemberType.TrimEnd(new char[] { ';' }).Split(';');
                foreach (var member in memberTypeArray)
                {
                    var strArray = member.Split(',');
                    tempCode += strArray[2] + ";";
                }
                dto.MemberType = tempCode;
            }
        }

        /// <summary>
        /// 查找零售账套内，标准系统会员资格
        /// </summary>
        static MemberTypeDTO getMemberTypeList()
        {
            // Loads the member type with ID "1" at Detail level; MemberUnEnable uses it as the
            // default.
            var provider = new NewDTOPersister();
            var oqlcommond = new OqlCommand();
            oqlcommond.StandardLevel = StandardLevel.Detail;
            MemberTypeDTO dto = null;
            try
            {
                 dto = (MemberTypeDTO)provider.SearchByID(new MemberTypeDTO(), "1", oqlcommond);
            }
            catch 
            {
                // Any failure of the lookup is replaced by BAP_ConcurrencyException, and the
                // original exception is dropped.
                throw new BusinessException("BAP_ConcurrencyException");
            }
            return dto;
        }

    }
}
