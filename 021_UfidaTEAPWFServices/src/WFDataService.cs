/*
 * Serves workflow audit data for a business code and entity. Progress and log tables come from a
 * WFAuditDataService built on each call, and action codes map to display labels. The entity's DTO
 * is loaded through the type registered for the code. InProcessAndIsNotFirst tells whether an
 * in-process audit's current route follows a node other than the start node.
 */
using System;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.WF.BP;
using Ufida.T.EAP.WF.DTO;
using Ufida.T.EAP.WF.Interface;
using System.Data;

namespace Ufida.T.EAP.WF.Services
{
    public class WFDataService : IWFDataService
    {
        public DataTable GetAuditProgressData(string bizCode, string entityID)
        {
            WFAuditDataService auditDataService = new WFAuditDataService(bizCode, entityID);
            return auditDataService.GetAuditProgressData();
        }

        public DataTable GetAuditLogData(string bizCode, string entityID)
        {
            WFAuditDataService auditDataService = new WFAuditDataService(bizCode, entityID);
            return auditDataService.GetAuditLogData();
        }

        public string GetStatus(int action)
        {
            string status = string.Empty;

            // Code 0 maps to the submit label, codes 1, 2, 3 and 5 share one label, codes 4 and 6
            // share another, and any other value gives an empty string.
            switch (action)
            {
                case 0:
                    status = "提交"; break;
                case 1:
                    status = "已审"; break;
                case 2:
                    status = "已审"; break;
                case 3:
                    status = "已审"; break;
                case 4:
                    status = "弃审"; break;
                case 5:
                    status = "已审"; break;
                case 6:
                    status = "弃审"; break;
                default:
                    status = string.Empty; break;
            }

            return status;
        }

        public string GetAction(int action)
        {
            string statusName = string.Empty;

            // Codes 1 to 5 each have their own label, while 0, 6 and any other value give an empty
            // string; code 4 yields the same text here as in GetStatus.
            switch (action)
            {
                case 1:
                    statusName = "批准"; break;
                case 2:
                    statusName = "驳回上级"; break;
                case 3:
                    statusName = "驳回制单人"; break;
                case 4:
                    statusName = "弃审"; break;
                case 5:
                    statusName = "修改驳回"; break;
                default:
                    statusName = string.Empty; break;
            }

            return statusName;
        }

        public Ufida.T.EAP.Domains.DTO GetDTO(string bizCode, string entityId)
        {
            Type voucherDtoType = VoucherUtilBP.GetDTOByBizCode(bizCode);
            return VoucherUtilBP.GetDTOByID(voucherDtoType, entityId, 0);
        }

        public bool InProcessAndIsNotFirst(string bizCode, string entityId)
        {
            IWFAuditService wfAuditService = ServiceFactory.getService<IWFAuditService>();
            var inProcess = wfAuditService.ChecHasInProcess(bizCode, entityId);
            // A true result needs all three: an audit in process, a current route, and a route
            // whose preceding agree node is not the start node.
            if (inProcess)
            {
                WFTaskBP taskService = new WFTaskBP();
                WFAuditRoute wfAuditRoute = taskService.GetCurAuditRoute(bizCode, entityId);
                if (wfAuditRoute == null)
                {
                    return false;
                }
                string curAuditRouteWfPreNode = wfAuditRoute.AgreePreNodeId;
                WFSolutionBP wfSolutionBP = new WFSolutionBP();
                WFNode wfNode = wfSolutionBP.GetWFNode(curAuditRouteWfPreNode);
                // Example: when the current route follows straight from the start node, the audit
                // is at its first step and false is returned.
                if (wfNode.NodeType == (int)WFNodeType.Start)
                {
                    return false;
                }
                return true;
            }
            return false;
        }
    }

}
