/*
 * Creates hidden message rules flagged DALREVIK for the nodes of a voucher type's workflow
 * solution, reusing the template of an existing DALREVIK rule found for that type. Create stops
 * when there is no such template or no workflow solution. Otherwise it clears earlier matching
 * rules through DeleteRules and then adds one rule for each node except the end node.
 */
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.WF.DTO;
using Ufida.T.SM.MessageCenter.DTO;
using Ufida.T.SM.MessageCenter.Interface;
using Ufida.T.SM.VoucherSetting.DTO;
using System;

namespace Ufida.T.EAP.WF.Services
{
    internal class CreateDALREVIKRuleDTOService : BaseCreateRuleService
    {
        public CreateDALREVIKRuleDTOService(VoucherTypeDTO dto)
            : base(dto)
        {
        }

        public override void Create()
        {
            base.Create();
            // The voucher type ID as text is the lookup key for the template and is also the
            // message object ID stored on each rule.
            string voucherTypeId = Convert.ToString(_vouTypeDto.ID);
            string template = WFRelativeStaticService.GetDALREVIKPrintTemplate(voucherTypeId);

            if (string.IsNullOrEmpty(template))
            {

                return;
            }

            if (_wfSolution == null)
            {

                return;
            }

            // Deletion runs before creation, so calling Create again replaces the matching rules
            // instead of adding another set.
            this.DeleteRules();

            foreach (var node in _wfSolution.WFNodes)
            {
                // Example: a solution with a start node, two approval nodes and an end node gives
                // three rules, each named by its node ID.
                if (node.NodeType != (int)WFNodeType.End)
                {
                    VoucherMessageRuleDTO dto = new VoucherMessageRuleDTO();
                    dto.IsVisiable = false;
                    dto.Name = Convert.ToString(node.ID);
                    dto.MessageType = WFRelativeStaticService.GetEnumItemObj("926");
                    dto.DALREVIK = true;
                    dto.Priority = WFRelativeStaticService.GetEnumItemObj("956");
                    dto.Category = WFRelativeStaticService.GetEnumItemObj("944");
                    dto.IdmessageObject = voucherTypeId;
                    dto.MessageObject = _vouTypeDto;

                    VoucherMessageSendTimeDTO sendTimeDTO = new VoucherMessageSendTimeDTO();
                    sendTimeDTO.ID = Guid.NewGuid();
                    sendTimeDTO.SendTime = WFRelativeStaticService.GetEnumItemObj("1520");
                    sendTimeDTO.IdSM_VoucherMessageRule = dto.ID;

                    dto.VoucherMessageSendTimeDTOs.Add(sendTimeDTO);
                    dto.AssociateReceiver = "1515";
                    dto.Template = template;


                    WFRelativeStaticService.CreateVoucherMessageRule(dto);
                }

            }
        }

        public void DeleteRules()
        {
            string voucherTypeId = Convert.ToString(_vouTypeDto.ID);
            string template = WFRelativeStaticService.GetDALREVIKPrintTemplate(voucherTypeId);

            if (string.IsNullOrEmpty(template))
            {

                return;
            }

            if (_wfSolution == null)
            {

                return;
            }

            var service = ServiceFactory.getService<IVoucherMessageRule>();

            // Matches every DALREVIK rule for this voucher type that has the same template; quotes
            // in both values are doubled before they go inside the N'...' literals.
            string query = "DALREVIK=1 and idMessageObject=N'" + WFRelativeStaticService.EscapeOqlValue(voucherTypeId) + "' and template=N'" + WFRelativeStaticService.EscapeOqlValue(template) + "'";
            var list = service.FindList(query);

            if (list != null)
            {
                foreach (var rule in list)
                {
                    service.Delete(rule);
                }
            }
        }
    }
}
