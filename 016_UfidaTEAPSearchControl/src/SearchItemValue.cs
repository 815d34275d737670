using Ufida.T.CodeBehind._u8m;
using System.Web.UI.WebControls;
using Ufida.T.EAP.AopBase;
using Ufida.T.EAP.ColumnSet;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.DataUtil;
using Ufida.T.EAP.ErrorInfo;
using U8MobileCommon;


namespace Ufida.T.EAP.SearchControl
{
    /// <summary>
    /// 查询项的值
    /// </summary>
    public class SearchItemValue
    {
        /// <summary>
        /// 字段标识
        /// </summary>
        public string F { get; set; }

        /// <summary>
        /// 开始值（= 或 >= 或 in（和in()表达式））
        /// </summary>
        public string B { get; set; }

        /// <summary>
        /// 开始值关系
        /// 0 AND 
        /// 1 OR
        /// </summary>
        public string R { get; set; }

        /// <summary>
        /// 结束值（&lt;=）
        /// </summary>
        public string E { get; set; }

        /// <summary>
        /// 是否能编辑（控制用户级和设置方案级）（按设定方案时的应用场合，用户为了应用方便是否可以编辑查询项的值。假设设置了动态默认值当过期后看是否强制用动态值，也可以是用户输入值）
        /// </summary>
        public bool S { get; set; }

        /// <summary>
        /// 时间开始
        /// </summary>
        public string BT { get; set; }

        /// <summary>
        /// 时间结束
        /// </summary>
        public string ET { get; set; }

        /// <summary>
        /// 是隐藏项
        /// </summary>
        public bool IS { get; set; }

        /// <summary>
        /// 展示顺序
        /// </summary>
        public int ON { get; set; }


        /// <summary>
        /// 是超级查询
        /// </summary>
        public bool SG { get; set; }

        /// <summary>
        /// 项的ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 控件方式
        /// </summary>
        public int ML { get; set; }

        /// <summary>
        /// 控件类型
        /// </summary>
        public string GT { get; set; }

        /// <summary>
        /// 客户端设置的用户绑定条件
        /// </summary>
        public string CS { get; set; }


        /// <summary>
        /// 记录ID信息
        /// </summary>
        public string itemID { get; set; }

    }
}
