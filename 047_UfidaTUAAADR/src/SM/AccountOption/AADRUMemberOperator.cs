/*
 * On construction, rewrites account and POS search settings to follow IMember.IsEnableUMember. It
 * sets WeChatMarketingEnableDate to today's date or clears it. It shows the five booking and
 * delivery POS search fields only when that check is true and the SM property NewRetail is "1". It
 * sets IsOpenWeChatMarketing to 1 when the check is true and the APP property yxalnoroid is not
 * empty. All statements are built into one batch and executed once at the end.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Dal;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.AA.DR.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DataStruct;

namespace Ufida.T.UA.AA.DR.SM.AccountOption
{
    public class AADRUMemberOperator : AbstractOperator
    {
        IList<object> list;
        public AADRUMemberOperator()
        {
            InsertWeChatMarketingEnableDate();
        }
        private void InsertWeChatMarketingEnableDate()
        {
            IMember um = ServiceFactory.getService<IMember>();
            string newRetail = MetaDataProcessor.GetProperty("SM", "NewRetail");
            StringBuilder sql = new StringBuilder();
            if (um.IsEnableUMember())
            {
                // Re-enabling on another day overwrites the stored date with the new one.
                sql.Append("update EAP_AccInformation set Value='" + TPDateTime.ToString(System.DateTime.Now, TPDateTime.ToStringStyle.OnlyDate) + "' where name='WeChatMarketingEnableDate';");
            }
            else
            {
                sql.Append("update EAP_AccInformation set Value='' where name='WeChatMarketingEnableDate';");
            }

            // If IsEnableUMember is true but NewRetail isn't "1", the else branch hides all five
            // fields.
            if (um.IsEnableUMember() && newRetail == "1")
            {
                sql.Append("update dbo.RE_POSSearchDesign_Retail set Display=1,ShowInPos=1,ShowInNewPOS=1 where name='BookingQuantity';");
                sql.Append("update dbo.RE_POSSearchDesign_Retail set Display=1,ShowInPos=1,ShowInNewPOS=1 where name='BookingAmount'; ");
                sql.Append("update dbo.RE_POSSearchDesign_Retail set Display=1,ShowInPos=1,ShowInNewPOS=1 where name='DataSource';");
                sql.Append("update dbo.RE_POSSearchDesign_Retail set Display=1,ShowInPos=1,ShowInNewPOS=1 where name='DistributionMode';");
                sql.Append("update dbo.RE_POSSearchDesign_Retail set Display=1,ShowInPos=1,ShowInNewPOS=1 where name='DeliveryStatus';");
            }
            else
            {
                sql.Append("update dbo.RE_POSSearchDesign_Retail set Display=0,ShowInPos=0,ShowInNewPOS=0 where name='BookingQuantity';");
                sql.Append("update dbo.RE_POSSearchDesign_Retail set Display=0,ShowInPos=0,ShowInNewPOS=0 where name='BookingAmount'; ");
                sql.Append("update dbo.RE_POSSearchDesign_Retail set Display=0,ShowInPos=0,ShowInNewPOS=0 where name='DataSource'; ");
                sql.Append("update dbo.RE_POSSearchDesign_Retail set Display=0,ShowInPos=0,ShowInNewPOS=0 where name='DistributionMode'; ");
                sql.Append("update dbo.RE_POSSearchDesign_Retail set Display=0,ShowInPos=0,ShowInNewPOS=0 where name='DeliveryStatus'; ");
            }
            // This only ever sets the flag to 1; when the condition fails, the current value is
            // left as it is.
            if (!string.IsNullOrEmpty(MetaDataProcessor.GetProperty("APP", "yxalnoroid")) && um.IsEnableUMember())
            {
                sql.Append("update EAP_AccInformation set Value='1' where name='IsOpenWeChatMarketing';");
            }
            // The statements end in semicolons, so they run as one batch through a single execute
            // call.
            DBSessionFactory.getDBSession().execute(sql.ToString());
        }
    }
}
