/*
 * Shows or hides partner user-defined fields across distribution lists, search conditions and
 * reports. The active field names come from IPartnerService as a comma-separated string. Each name
 * is prefixed in several ways and gathered into four lists of "page:field;field;" entries, one
 * list per MetaDataProcessor setter. All four lists then get the same visibility, which is true
 * only when the SA/SAWorkflow property equals "1".
 */
using Ufida.T.AA.DTO;
using Ufida.T.AA.Interface.Service;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.EAP.Aop;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ufida.T.AA.Interface;

namespace Ufida.T.UA.DI
{

    /// <summary>
    /// 合作伙伴助手类
    /// </summary>
    public class PartnerHelp
    {
        /// <summary>
        /// 设置合作伙伴个人户（自定义项）显隐性
        /// </summary>
        public static void SetPartnerPriuserdefVisibility()
        {
            // Each entry has the form "pageName:field1;field2;", which the setters at the end
            // consume; the lists stay empty when no user-defined field is active.
            List<string> findConditions = new List<string>();
            List<string> reportConditions = new List<string>();
            List<string> list = new List<string>();
            List<string> reProperty = new List<string>();
            
            //订销列表上张显示的字段
            string findCustomerInfo = string.Empty;
            findCustomerInfo = ServiceFactory.getService<IPartnerService>().GetUserDefineActiveState();
            if (!String.IsNullOrWhiteSpace(findCustomerInfo))
            {
                var queryCustomerInfo1 = new StringBuilder("DI_DistributionDetailRpt:");
                var queryCustomerInfo2 = new StringBuilder("DI_DistributionSummaryRpt:");
                var queryCustomerInfo3 = new StringBuilder("DI_DistributionSummaryAnalysisRpt:");
                var queryCustomerInfo4 = new StringBuilder("DI_DistributionDetailRpt:");
                var queryCustomerInfo5 = new StringBuilder("DI_DistributionSummaryAnalysisRpt:");
                var queryCustomerInfo6 = new StringBuilder("DI_DistributionDetailRpt:");
                var queryCustomerInfo7 = new StringBuilder("DI_DistributionSummaryRpt:");
                var propertyCustomerInfo1 = new StringBuilder();
                var propertyCustomerInfo2 = new StringBuilder();
                // For an input of "A,B", propertyCustomerInfo1 becomes
                // "Distribution.Customer.A;Distribution.Customer.B;" and queryCustomerInfo4
                // becomes "DI_DistributionDetailRpt:Customer_A;Customer_B;".
                foreach (string s in findCustomerInfo.Split(','))
                {
                    propertyCustomerInfo1.Append("Distribution.Customer."+s);
                    propertyCustomerInfo1.Append(";");
                    propertyCustomerInfo2.Append("Customer."+ s);
                    propertyCustomerInfo2.Append(";");
                    queryCustomerInfo1.AppendFormat("Customer.{0};",s);
                    queryCustomerInfo2.AppendFormat("Customer.{0};", s);
                    queryCustomerInfo3.AppendFormat("Customer.{0};", s);
                    queryCustomerInfo4.AppendFormat("Customer_{0};", s);
                    // queryCustomerInfo5 receives two entries per field, first the PartnerDTO_
                    // form and then the Customer. form. For "A" it holds
                    // "DI_DistributionSummaryAnalysisRpt:PartnerDTO_A;Customer.A;".
                    queryCustomerInfo5.AppendFormat("PartnerDTO_{0};", s);
                    queryCustomerInfo6.AppendFormat("Customer.{0};", s);
                    queryCustomerInfo7.AppendFormat("Customer.{0};", s);
                    queryCustomerInfo5.AppendFormat("Customer.{0};", s);
                }
                //订销活动
                string temp1 = propertyCustomerInfo1.ToString();
                string temp2 = propertyCustomerInfo2.ToString();
                if (!string.IsNullOrWhiteSpace(temp1))
                {
                    findConditions.Add("DistributionListSearch:" + temp1);
                    findConditions.Add("DI_SelectDistributionVoucher2:"+temp1);
                    list.Add("DistributionVoucher:" + temp2);
                    list.Add("DistributionList:" + temp1);
                    list.Add("DI_DistributionWairingOutBiz:" + temp1);
                    findConditions.Add(queryCustomerInfo1.ToString());
                    findConditions.Add(queryCustomerInfo2.ToString());
                    findConditions.Add(queryCustomerInfo3.ToString());
                    // queryCustomerInfo5 is used twice: as a report property entry here and as a
                    // report group entry below.
                    reProperty.Add(queryCustomerInfo4.ToString());
                    reProperty.Add(queryCustomerInfo5.ToString());
                    reportConditions.Add(queryCustomerInfo6.ToString());
                    reportConditions.Add(queryCustomerInfo7.ToString());
                    reportConditions.Add(queryCustomerInfo5.ToString());
                    
                }




            }
            //设置对应参数的显隐性
            var workflowsIsUP = true;
            // Visibility follows the SA workflow option. It is true only when SA/SAWorkflow reads
            // "1"; any other value, including null, hides the fields.
            if (MetaDataProcessor.GetProperty("SA", "SAWorkflow") == "1")
            {
                workflowsIsUP = true;
            }
            else
            {
                workflowsIsUP = false;
            }

            // These setters run even when the lists are empty, for instance when no user-defined
            // field is active.
            MetaDataProcessor.SetListFieldVisibility(list, workflowsIsUP);
            MetaDataProcessor.SetFindConditionVisibilityByFieldName(findConditions, workflowsIsUP);
            MetaDataProcessor.SetReportPropertyVisibility(reProperty, workflowsIsUP);
            MetaDataProcessor.SetReportGroupVisibility(reportConditions, workflowsIsUP);
        }
    }
}
