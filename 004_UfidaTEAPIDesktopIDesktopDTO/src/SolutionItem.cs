/*
 * A plain three-level structure: a solution entry holds app items, and each app item holds
 * indicator items. It has no change tracking or cloning, and no list is created by default, so
 * each stays null until assigned.
 */
using System.Collections.Generic;

namespace Ufida.T.EAP.IDesktop.IDesktopDTO
{
    public  class SolutionItem
    {
        public int GroupId { get; set; }

        public int SolutionId { get; set; }

        public string MenuCode { get; set; }

        public List<AppItem> AppItems { get; set; }

    }

    public class AppItem
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public int Panel { get; set; }

        public int TopPos { get; set; }

        public int LeftPos { get; set; }

        /// <summary>
        /// Decimal, like the Width of IDesktopSolutionItemDTO, while Height and the positions stay
        /// int.
        /// </summary>
        public decimal Width { get; set; }

        public int Height { get; set; }
        public int ItemIndex { get; set; }

        public List<IndicatorItem> IndicatorItems { get; set; }

    }

    public class IndicatorItem
    {
        public int Id { get; set; }

        public int IndexId { get; set; }

    }

}
