/*
 * Marks a print template as not deletable while any voucher message rule still refers to it. The
 * handler reads the template ID from the event's dictionary and looks up rules whose template
 * column equals that ID. When any such rule exists, it writes AllowDelete = false back into the
 * same dictionary; otherwise it leaves the flag alone.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.AppBase;
using Ufida.T.SM.MessageCenter.Interface;

namespace Ufida.T.SM.UIP
{
    /// <summary>
    /// 删除打印模板时的检查
    /// </summary>
    public class DeletePrintTemplateAppHandler : IAppHandler
    {
        public void AppEventHandler(object sender, AppEventArgs e)
        {
            IVoucherMessageRule searchRuleService = Ufida.T.EAP.Aop.ServiceFactory.getService<IVoucherMessageRule>();

            Dictionary<string, object> dicData = e.Data as Dictionary<string, object>;
            object oPrintTemplateID = null;
            if (dicData.TryGetValue("PrintTemplateID", out oPrintTemplateID))
            {
                string printTemplateID = oPrintTemplateID != null ? oPrintTemplateID.ToString() : null;
                // Single quotes are doubled so the ID stays inside the quoted literal. A null ID
                // concatenates as empty, which gives the filter template=''.
                IList<Ufida.T.SM.MessageCenter.DTO.VoucherMessageRuleDTO> listErpRule = searchRuleService.FindList("template='" + (printTemplateID != null ? printTemplateID.Replace("'", "''") : null) + "'");

                if (listErpRule != null && listErpRule.Count > 0)
                {
                    dicData["AllowDelete"] = false;
                }
            }
        }
    }
}
