/*
 * Exposes workflow solutions (WFSolution) per business code, and most operations forward to a new
 * WFSolutionBP created for each call. SaveWFSolution deserializes a solution from XML and stamps
 * user and time fields from the TPContext current user. It then updates the stored solution for
 * the same bizCode or inserts a new one, and afterwards notifies AfterVoucherTypeSettingProcessor.
 * GetWFSolutionXMLByBizCode is its read counterpart: it serializes the stored solution, or falls
 * back to default XML.
 */
using System;
using System.Collections.Generic;

using Ufida.T.EAP.WF.Interface;
using Ufida.T.EAP.WF.DTO;
using Ufida.T.EAP.WF.BP;


namespace Ufida.T.EAP.WF.Services
{
    public class WFSolutionService : IWFSolutionService
    {
        #region IWFSolutionService 成员

        public bool AddWFSolution(WFSolution solution)
        {
            return new WFSolutionBP().AddWFSolution(solution);
        }

        public bool UpdateWFSolution(WFSolution solution)
        {
            return new WFSolutionBP().UpdateWFSolution(solution);
        }

        public bool DeleteWFSolution(object solutionID)
        {
            return new WFSolutionBP().DeleteWFSolution(solutionID);
        }

        public WFSolution GetWFSolutionByBizCode(string bizCode)
        {
            return new WFSolutionBP().GetWFSolutionByBizCode(bizCode);
        }

        public bool SaveWFSolution(string bizCode, string solutionXML)
        {
            // The XML must deserialize to a WFSolution; otherwise the as-cast yields null and the
            // next line throws NullReferenceException.
            WFSolution solution = SerializeUtil.DeSerialize(solutionXML) as WFSolution;
            // Creator fields are stamped as if this were a new solution; the update branch below
            // replaces them with the stored values.
            solution.CreateUserID = GetCurUserID();
            solution.CreateTime = DateTime.Now;

            solution.UpdatedBy = GetCurUserName();
            solution.Updated = DateTime.Now;
            
            // The existing record is found by bizCode, not by any ID carried in the XML.
            WFSolution dbSolution = GetWFSolutionByBizCode(bizCode);
            if (dbSolution != null)
            {
                solution.CreateUserID = dbSolution.CreateUserID;
                solution.CreateTime = dbSolution.CreateTime;

                // Copying the stored ID makes the update hit the existing record, whatever ID the
                // XML held.
                solution.ID = dbSolution.ID;
                UpdateWFSolution(solution);
                 
            }
            else
            {
                AddWFSolution(solution);
            }

            // 保存时调用对应接口
            AfterVoucherTypeSettingProcessor afterVTSettingProcessorus = new AfterVoucherTypeSettingProcessor();
            // Runs after both the update branch and the insert branch.
            afterVTSettingProcessorus.AfterSaveWFSolution(bizCode);
            return true;
        }

        public string GetWFSolutionXMLByBizCode(string bizCode)
        {
            WFSolution solution = GetWFSolutionByBizCode(bizCode);
            string resultXml = string.Empty;
            if (solution == null)
            {
                // With nothing stored, callers still get XML, built by SerializeUtil for this
                // bizCode.
                resultXml = SerializeUtil.GetDefaultSolutionXML(bizCode);
            }
            else
            {
                resultXml = SerializeUtil.Serialize(solution);
            }
            return resultXml;
        }

        public bool CheckHasWFSolution(string bizCode)
        {
            return new WFSolutionBP().CheckHasWFSolution(bizCode);
        }

        public void RemoveWFSolutionCache(string bizCode)
        {
            new WFSolutionBP().RemoveWFSolutionCache(bizCode);
        }

        #endregion

        private string GetCurUserID()
        {
            return Ufida.T.EAP.DataStruct.Context.TPContext.Current.User.UserID;
        }

        private string GetCurUserName()
        {
            return Ufida.T.EAP.DataStruct.Context.TPContext.Current.User.PersonName;
        }

        /// <summary>
        /// 获取VoucherType中其他审批人列表配置
        /// </summary>
        public List<WFOtherAuditor> GetWFOtherAuditorConfigs()
        {
            return WFSolutionBP.GetWFOtherAuditorConfigs();
        }
    }
}
