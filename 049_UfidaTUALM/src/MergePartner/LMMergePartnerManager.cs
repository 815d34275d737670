/*
 * Moves logistics data from a merged-away partner to the remaining one. The customer id of
 * deliveries and of deliver tool rows is rewritten from the replaced partner's ID to the kept
 * one's in a single batch, and then a write-back log entry is written.
 */
using System.Text;
using Ufida.T.AA.Interface;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.BusinessFacade;
using Ufida.T.LM.Interface;
using Ufida.T.SCM.Base;

namespace Ufida.T.UA.LM.MergePartner
{
    /// <summary>
    /// DTO合并的实现
    /// </summary>
    public class LMMergePartnerManager : IReplacePartnerService
    {
        public void ReplacePartners(PartnerDTO beReplacedPartner, PartnerDTO remainedPartner)
        {
            StringBuilder sb = new StringBuilder();
            // The IDs are concatenated as numbers. {0} is the table and {1} the column, which is
            // used twice.
            string strUpdate = @" UPDATE {0}
                                          SET {1} = " + remainedPartner.ID + @" WHERE {1} = " + beReplacedPartner.ID;

            //物流安排单
            sb.AppendLine(string.Format(strUpdate, "LM_Delivery", "idcustomer"));
            //物流安排工具
            sb.AppendLine(string.Format(strUpdate, "LM_DeliverTool", "idcustomer"));

            DBSessionFactory.getDBSession().executeNonQuery(sb.ToString());

            string sWriteBackReason = "97";
            SCMLog.WriteLog("WriteBack", false, sWriteBackReason);
        }
    }
}
