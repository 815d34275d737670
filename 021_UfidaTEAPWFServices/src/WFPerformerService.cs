/*
 * Thin service over workflow performer data. Node performer lookup goes through a new
 * WFPerformerBP. User lookup, performer and task replacement, and usage checks go through static
 * WFBatchReplaceBP methods, and each result is returned unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using Ufida.T.EAP.WF.BP;
using Ufida.T.EAP.WF.DTO;
using Ufida.T.EAP.WF.Interface;

namespace Ufida.T.EAP.WF.Services {
    public class WFPerformerService : IWFPerformerService {
        public List<WFPerformer> GetWFPerformersByNodeId(string nodeID) {
            var bp = new WFPerformerBP();
            var dtoList = bp.GetWFPerformersByNodeId(nodeID);
            // ToList materializes the BP's sequence as a new List to match the interface's return
            // type.
            return dtoList.ToList();
        }

        public int GetUesrID(string name) {
           return WFBatchReplaceBP.GetUserID(name);
        }


        public bool UpdatePerformer(int userID, int newUserID) {
            return WFBatchReplaceBP.UpdatePerformer(userID, newUserID);
        }

        public bool UpdateTask(int userID, int newUserID)
        {
            return WFBatchReplaceBP.UpdateTask(userID, newUserID);
        }
        public int CheckUserInTask(int userID)
        {
            return WFBatchReplaceBP.CheckUserInTask(userID);
        }

        public int CheckUserInPerformer(int userID)
        {
            return WFBatchReplaceBP.CheckUserInPerformer(userID);
        }
        public int CheckUser(int userID)
        {
            return WFBatchReplaceBP.CheckUser(userID);
        }
    }
}
