using Ufida.T.CodeBehind._u8m;
using System.Web.UI.WebControls;
using Ufida.T.EAP.AopBase;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.ErrorInfo;
using U8MobileCommon;

namespace Ufida.T.EAP.SearchControl
{
    /// <summary>
    /// 分组项的值
    /// </summary>
    public class GroupItemValue
    {
        /// <summary>
        /// 字段标识
        /// </summary>
        public string F { get; set; }

        /// <summary>
        /// 列名
        /// </summary>
        public string CN { get; set; }

        /// <summary>
        /// 是分组项
        /// </summary>
        public bool G { get; set; }

        /// <summary>
        /// 是展现项
        /// </summary>
        public bool S { get; set; }

        /// <summary>
        /// 是否可见
        /// </summary>
        public bool H { get; set; }

        /// <summary>
        /// 统计方式
        /// </summary>
        public string DS { get; set; }


        /// <summary>
        /// 显示分组标题
        /// </summary>
        public bool RG { get; set; }

        /// <summary>
        /// 显示分组总计
        /// </summary>
        public bool CG { get; set; }

        /// <summary>
        /// 展示列的起始位置
        /// </summary>
        public int BL { get; set; }

        /// <summary>
        /// 展示列的结束位置
        /// </summary>
        public int EL { get; set; }

        /// <summary>
        /// 隐藏项
        /// </summary>
        public bool IS { get; set; }

        /// <summary>
        /// 展示顺序
        /// </summary>
        public int ON { get; set; }

        /// <summary>
        /// true: 超级查询中的项
        /// </summary>
        public bool SG { get; set; }

        /// <summary>
        /// 字段ID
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
    }
}
