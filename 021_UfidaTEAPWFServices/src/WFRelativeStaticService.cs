/*
 * Static helpers that wrap the enum, print, message rule and voucher type services, each resolving
 * its service from ServiceFactory on every call. The rule builders use them to look up enum items,
 * to read, create and delete message rules and to find the DALREVIK template. The query text built
 * here passes each caller-supplied value through EscapeOqlValue.
 */
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.WF.DTO;
using Ufida.T.EAP.WF.Interface;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Print.DTO;
using Ufida.T.EAP.Print.Interface;
using Ufida.T.SM.MessageCenter.DTO;
using Ufida.T.SM.MessageCenter.Interface;
using Ufida.T.SM.VoucherSetting.DTO;
using Ufida.T.SM.VoucherSetting.Interface;
using System;

namespace Ufida.T.EAP.WF.Services
{
    /// <summary>
    /// 消息中心相关业务方法。
    /// </summary>
    internal static class WFRelativeStaticService
    {
        /// <summary>
        /// 根据ID，从接口中得到枚举Dto。
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static EnumItem GetEnumItemObj(string id)
        {
            IEnumService service = ServiceFactory.getService<IEnumService>();
            return service.getEnumItem(id);
        }

        /// <summary>
        /// 根据名称获取打印模板
        /// </summary>
        /// <param name="voucherName"></param>
        /// <returns></returns>
        public static PrintTemplateDTO GetDefaultTemplateByName(string voucherName)
        {
            IPrintService service = ServiceFactory.getService<IPrintService>();
            return service.GetDefaultTemplateByName(voucherName);
        }

        public static VoucherMessageRuleDTO GetVoucherMessageRuleDTOWithNoDetail(string id)
        {
            IVoucherMessageRule volMessageRuleService = ServiceFactory.getService<IVoucherMessageRule>();
            return volMessageRuleService.FindByIDNoDetail(id);
        }

        public static void DeleteVoucherMessageRule(VoucherMessageRuleDTO dto)
        {
            IVoucherMessageRule volMessageRuleService = ServiceFactory.getService<IVoucherMessageRule>();
            volMessageRuleService.Delete(dto);
        }

        public static void CreateVoucherMessageRule(VoucherMessageRuleDTO dto)
        {
            IVoucherMessageRule volMessageRuleService = ServiceFactory.getService<IVoucherMessageRule>();
            volMessageRuleService.Create(dto);
        }

        public static string GetDALREVIKPrintTemplate(string voucherTypeId)
        {
            IVoucherMessageRule service = ServiceFactory.getService<IVoucherMessageRule>();
            // Only DALREVIK rules for this voucher type qualify, and only those whose send time
            // name starts with the same fixed marker text that their name contains.
            string whereOql = " DALREVIK=1 and IdmessageObject=N'" + EscapeOqlValue(voucherTypeId) + "' and sendTimeName like N'工作圈专用%' and name like N'%工作圈专用%'";
            var list = service.FindList(whereOql);
            // No match returns an empty string, which the DALREVIK rule builder treats as nothing
            // to do; when several rules match, only the first one's template is used.
            if (list == null || list.Count == 0)
            {
                return string.Empty;
            }
            return list[0].Template;
        }

        public static VoucherTypeDTO GetVoucherTypeDTO(string bizCode)
        {
            var sevice = ServiceFactory.getService<IVoucherTypeService>();
            int totalCount;
            // The total count from FindFirst is discarded, and only the first voucher type with
            // the given code is returned.
            VoucherTypeDTO voucherTypeDto = sevice.FindFirst(out totalCount, new VoucherTypeDTO(), string.Format(" code=N'{0}'", EscapeOqlValue(bizCode)), 0);
            return voucherTypeDto;
        }

        internal static string EscapeOqlValue(string value)
        {
            // Doubles each single quote so the value stays inside its quoted literal, so a'b
            // becomes a''b; null stays null, and concatenating null into a query adds nothing.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
