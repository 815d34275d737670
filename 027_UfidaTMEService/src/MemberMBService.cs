/*
 * Builds the detail list of members who joined this month. MonthNewMemberList queries members
 * whose effective date falls in the current calendar month and turns each row into five cells. It
 * then pairs those rows with five localized column headers. The fields resolve the services and
 * the user info once, when the object is constructed.
 */
using System.Collections.Generic;
using System.Linq;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Util;
using Ufida.T.BAP.BusinessApplication.BusinessVoucher;
using Ufida.T.ME.Interface;
using Ufida.T.ME.BP;
using Ufida.T.ME.DTO;
using Ufida.T.EAP.Domains;
using Ufida.T.BAP.Base;
using Ufida.T.MB.Interface;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Data;
using System.Data;
using Ufida.T.ME.BE;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.ErrorInfo;

namespace Ufida.T.ME.Service
{
    public class MemberMBService : IMemberMB
    {
        private ITxBusCommon com = ServiceFactory.getService<ITxBusCommon>();
        private IParseSql parseSql = ServiceFactory.getService<IParseSql>();
        /// <summary>
        /// The user info is read once at construction from BusinessContext.Current, not on each
        /// call.
        /// </summary>
        private UserInfo _ctx = BusinessContext.Current.UserInfo;
        /// <summary>
        /// 本月新入会会员数明细数据
        /// </summary>
        /// <returns>明细数据</returns>
        public DTO.MemberMBDTO.ReturnDetailsEntity MonthNewMemberList()
        {
            // datediff(MONTH, ...) = 0 matches any effective date in the same calendar month as
            // the database clock. For example, on a day in March both the 1st and the 31st of
            // March match, but the 28th of February does not. The left join keeps members that
            // have no type, with a null typename.
            string strSelect = @"select m.cardcode,m.name as cardname,t.name as typename, m.effectivedate as cardprintdate,m.expirationdate from AA_DR_Member  m
                        left join AA_DR_MemberType t on t.id=m.idmembertype
                        where datediff(MONTH,m.effectivedate,GETDATE())=0";
            UFTable table = parseSql.GetExecuteDataBySql(strSelect, _ctx.UserID);
            List<List<object>> values = new List<List<object>>();
            foreach (DataRow row in table.DataTable.Rows)
            {
                List<object> tmpList = new List<object>();
                tmpList.Add(row["cardcode"]);
                tmpList.Add(row["cardname"]);
                tmpList.Add(row["typename"]);
                // Both date cells are converted from the database value and then passed through
                // the common service's FormatTime rather than stored raw.
                tmpList.Add(com.FormatTime(TPDateTime.DBToDateTime(row["cardprintdate"])));
                tmpList.Add(com.FormatTime(TPDateTime.DBToDateTime(row["expirationdate"])));                
                values.Add(tmpList);
            }
            DTO.MemberMBDTO.ReturnDetailsEntity returnEntity = new DTO.MemberMBDTO.ReturnDetailsEntity();
            returnEntity.Data = values;
            // The five headers are added in the same order as the cells above, so reordering
            // either side misaligns the columns.
            returnEntity.Columns = new List<object>();
            (returnEntity.Columns as List<object>).Add(ResourceHelper.GetResourceValue("ME", "ME_MB_0001"));
            (returnEntity.Columns as List<object>).Add(ResourceHelper.GetResourceValue("ME", "ME_MB_0002"));
            (returnEntity.Columns as List<object>).Add(ResourceHelper.GetResourceValue("ME", "ME_MB_0003"));
            (returnEntity.Columns as List<object>).Add(ResourceHelper.GetResourceValue("ME", "ME_MB_0004"));
            (returnEntity.Columns as List<object>).Add(ResourceHelper.GetResourceValue("ME", "ME_MB_0005"));           
            returnEntity.Hiddens = new List<object>();
            return returnEntity;
        }
    }
}
