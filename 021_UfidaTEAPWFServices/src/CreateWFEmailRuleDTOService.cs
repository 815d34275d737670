/*
 * Rebuilds mail notification rules for each node of a voucher type's workflow solution and records
 * each new rule's ID on its node. Create first deletes the rules the nodes point to through
 * MailRuleID. Only when the voucher type has workflow mail enabled does it then build one rule per
 * node from CreateDefaultMessageRuleDTO, choose a receiver setting by node type, take a template
 * from the node's message rule, save the rule and write its ID back to the node.
 */
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.WF.BP;
using Ufida.T.EAP.WF.DTO;
using Ufida.T.SM.MessageCenter.DTO;
using Ufida.T.SM.VoucherSetting.DTO;
using System;

namespace Ufida.T.EAP.WF.Services
{
    internal class CreateWFEmailRuleDTOService : BaseCreateRuleService
    {
        public CreateWFEmailRuleDTOService(VoucherTypeDTO dto)
            : base(dto)
        {
        }

        public override void Create()
        {
            base.Create();

            if (_wfSolution == null)
            {
                return;
            }
            // Deletion comes before the enabled check, so turning mail off removes the old rules
            // and creates none.
            this.DeleteRules();
            if (!_vouTypeDto.IsEnableWFEmail)
            {
                return;
            }
            foreach (var node in _wfSolution.WFNodes)
            {
                VoucherMessageRuleDTO dto = this.CreateDefaultMessageRuleDTO(Convert.ToString(node.ID));

                if (node.NodeType == (int)WFNodeType.Start || node.NodeType == (int)WFNodeType.End)
                {
                    dto.AssociateReceiver = "932";
                }
                else
                {
                    dto.AssociateReceiver = "1515";
                }

                VoucherMessageRuleDTO oriDto = null;

                // The template comes from the rule named by the node's MsgRuleID; if there is no
                // such rule or its template is empty, the text of Guid.Empty is stored instead.
                if (node.MsgRuleID != null && !string.IsNullOrEmpty(Convert.ToString(node.MsgRuleID)))
                {
                    oriDto = WFRelativeStaticService.GetVoucherMessageRuleDTOWithNoDetail(Convert.ToString(node.MsgRuleID));
                }

                if (oriDto != null && !string.IsNullOrEmpty(oriDto.Template))
                {
                    dto.Template =oriDto.Template;
                }
                else
                {
                    dto.Template = Guid.Empty.ToString();
                }

                WFRelativeStaticService.CreateVoucherMessageRule(dto);

                WFSolutionBP wfSolutionBP = new WFSolutionBP();
                WFNode wfNode = wfSolutionBP.GetWFNode(node.ID);
                // The ID is written to the stored node and to the in-memory node, so a later
                // DeleteRules on this same instance finds the new rule.
                wfNode.MailRuleID = dto.ID;
                wfSolutionBP.UpdateWFNode(wfNode);
                node.MailRuleID = dto.ID;
            }
        }

        public void DeleteRules()
        {
            if (_wfSolution == null)
            {

                return;
            }


            foreach (var node in _wfSolution.WFNodes)
            {
                // Nodes with a null or blank MailRuleID are skipped, and so are IDs whose rule can
                // no longer be found.
                if (node.MailRuleID != null && !string.IsNullOrWhiteSpace(Convert.ToString(node.MailRuleID)))
                {
                    VoucherMessageRuleDTO delDto = WFRelativeStaticService.GetVoucherMessageRuleDTOWithNoDetail(Convert.ToString(node.MailRuleID));

                    if (delDto != null)
                    {
                        WFRelativeStaticService.DeleteVoucherMessageRule(delDto);
                    }
                }
            }
        }

        #region private methods

        private VoucherMessageRuleDTO CreateDefaultMessageRuleDTO(string ruleID)
        {
            VoucherMessageRuleDTO dto = new VoucherMessageRuleDTO();
            // A fresh GUID on each call keeps every rule's code distinct, while every rule for
            // this solution is named by the solution ID.
            string code = Guid.NewGuid().ToString();
            dto.Code = code;
            dto.IsVisiable = false;
            dto.Name = Convert.ToString(_wfSolution.ID);
            dto.MessageType = WFRelativeStaticService.GetEnumItemObj("1514");
            dto.Mail = true;
            dto.Priority = WFRelativeStaticService.GetEnumItemObj("956");
            dto.Category = WFRelativeStaticService.GetEnumItemObj("944");
            dto.IdmessageObject = Convert.ToString(_vouTypeDto.ID);
            dto.MessageObject = _vouTypeDto;

            VoucherMessageSendTimeDTO timeDTO = new VoucherMessageSendTimeDTO();
            timeDTO.ID = Guid.NewGuid();
            timeDTO.SendTime = WFRelativeStaticService.GetEnumItemObj("1520");
            timeDTO.IdSM_VoucherMessageRule = dto.ID;

            dto.VoucherMessageSendTimeDTOs.Add(timeDTO);

            return dto;
        }

        private string GetDefaultPrintTemplateId(string voucherName)
        {
            // Returns an empty string when the name is empty or no default template is found;
            // otherwise it returns the template ID as text.
            if (string.IsNullOrEmpty(voucherName))
            {
                return string.Empty;
            }
            var printDTO = WFRelativeStaticService.GetDefaultTemplateByName(voucherName);

            if (printDTO == null)
            {
                return string.Empty;
            }

            return Convert.ToString(printDTO.ID);
        }
        #endregion
    }
}
