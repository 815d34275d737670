using Ufida.T.EAP.Voucher.BusinessEntity;
using Ufida.T.EAP.Voucher.Utility;
using Ufida.T.CodeBehind._u8m;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using Ufida.T.EAP.AopBase;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.DataUtil;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Query.Interface.BaseInfo.BizMdAgentService;
using Ufida.T.EAP.Query.Interface;
using U8MobileCommon;

namespace Ufida.T.EAP.SearchControl
{
    /// <summary>
    /// 这里记录Client传过来的所有数据，向外部暴露的所有数据存放在SearchPlanControl中。
    /// 是查询控件和Client交互的数据结构。
    /// </summary>
    public class SearchClientData
    {
        /// <summary>
        /// 当前激活的planid
        /// </summary>
        public string PlanId { get; set; }

        /// <summary>
        /// 是报表对象查询
        /// </summary>
        public bool IsReportSearch { get; set; }
        /// <summary>
        /// 是直接查询
        /// </summary>
        public bool IsDirectSearch { get; set; }
        /// <summary>
        /// 是显示表达式
        /// </summary>
        public bool IsShowExpression { get; set; }

        /// <summary>
        /// 表达式
        /// </summary>
        public string Expression { get; set; }

        /// <summary>
        /// 是多查询方案模式，如果是，那么客户端需要将planid列表传递到服务器端
        /// </summary>
        public bool IsMultiSearchPlan { get; set; }

        /// <summary>
        /// 查询项的值，客户端查询项传过来的值，只在客户端生成的查询方案有用
        /// </summary>
        public List<SearchItemValue> SearchItemValues { get; set; }

        /// <summary>
        /// 分组项的值，客户端分组项传过来的值，只在客户端生成的查询方案有用
        /// </summary>
        public List<GroupItemValue> GroupItemInfos { get; set; }

        /// <summary>
        /// 属性
        /// </summary>
        public Dictionary<string, object> Attrs { get; set; }
    }
}
