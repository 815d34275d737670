/*
 * Plain property bags describing a flow chart, with no change tracking or cloning. A chart names
 * an assembly, an interface and a method as strings and carries three item lists: titles, photos
 * and arrows. Each item may hold its own list of sub-items with code, text, url and an enable
 * flag. No list is created by default, so each stays null until assigned.
 */
using System.Collections.Generic;

namespace Ufida.T.EAP.IDesktop.IDesktopDTO
{
    public class IDesktopFlowChart
    {

        public string interfaceAssembly { get; set; }
        public string interfaceName { get; set; }
        public string methodName { get; set; }
        public List<IDesktopFlowChartItem> titles { get; set; }
        public List<IDesktopFlowChartItem> photos { get; set; }
        public List<IDesktopFlowChartItem> arrows { get; set; }
    }

    public class IDesktopFlowChartItem
    {
        public string code { get; set; }
        public string url { get; set; }
        public string urlTitle { get; set; }
        public int openType { get; set; }
        public bool isOpenWindow { get; set; }
        public string openText { get; set; }
        public string accInfoName { get; set; }
        public bool isEnable { get; set; }
        public string msg { get; set; }
        public string title { get; set; }
        public string text { get; set; }
        public string iconName { get; set; }
        public string iconPre { get; set; }
        public string iconBgColor { get; set; }
        public string iconColor { get; set; }
        /// <summary>
        /// Position and size are strings here rather than numbers; any text is kept as given and
        /// nothing in these classes parses it.
        /// </summary>
        public string left { get; set; }
        public string top { get; set; }
        public string width { get; set; }
        public string height { get; set; }
        public string className { get; set; }
        public List<IDesktopFlowChartItemItem> items { get; set; }
        public string description { get; set; }
        public string appType { get; set; }
        public string qrcodeText { get; set; }
        public string qrcodeUrl { get; set; }
        public string xietong { get; set; }

    }

    public class IDesktopFlowChartItemItem
    {
        public string code { get; set; }
        public string text { get; set; }
        public string url { get; set; }
        public bool isEnable { get; set; }
    }

}
