/*
 * Builds an iDesktop app item, puts it into a solution as its single item, clones that solution,
 * and prints what the clone shares with it. It then serializes a flow chart that uses the app's
 * name and url. Each print shows a ChangedProperty list, so the order of the assignments and the
 * clear decides what appears. Input needs at least three entries: input[0] is the solution name,
 * input[1] the app name and input[2] the app url. With fewer entries, indexing throws.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.IDesktop.IDesktopDTO;

namespace Ufida.T.Examples
{
    /// <summary>
    /// 004: the iDesktop data carriers. Input: solution name, app name, app url,
    /// e.g. `财务工作台 凭证查询 /tplus/GL/VoucherList.aspx`.
    /// </summary>
    public static class Example004
    {
        public static void Run(string[] input)
        {
            IDesktopAppItemDTO app = new IDesktopAppItemDTO();
            app.Name = input[1];
            app.Url = input[2];
            app.AppType = new EnumItem { Code = iPubDefine.AppType.Finance, Name = "财务" };
            app.Width = 2;
            // The list printed here holds whatever the app item recorded for the four assignments
            // above, in the item's own form.
            Console.WriteLine("app changed: " + string.Join(",", app.ChangedProperty));

            IDesktopSolutionDTO solution = new IDesktopSolutionDTO();
            solution.Name = input[0];
            solution.RoleType = new EnumItem { Code = iPubDefine.RoleType.User, Name = "帐户" };
            solution.DTOStatus = DTOStatus.Unchanged;
            solution.ChangedProperty.Clear();
            IDesktopSolutionItemDTO item = new IDesktopSolutionItemDTO();
            item.IDesktopAppItemDTO = app;
            item.Panel = 1;
            solution.IDesktopSolutionItemDTOs.Add(item);
            solution.MenuCode = "IDesktop";
            Console.WriteLine("solution {0}: {1}, changed: {2}", solution.Name, solution.DTOStatus, string.Join(",", solution.ChangedProperty));

            IDesktopSolutionDTO copy = (IDesktopSolutionDTO)solution.Clone();
            // The placeholders run in the order {0},{1},{3},{2}. Their arguments are, in order:
            // the item count, whether the clone's first item is the very object `item`, the
            // clone's changed list, and whether that item still holds an app.
            Console.WriteLine("clone: items {0}, same item object {1}, app item kept {3}, changed: {2}", copy.IDesktopSolutionItemDTOs.Count,
                ReferenceEquals(copy.IDesktopSolutionItemDTOs[0], item), string.Join(",", copy.ChangedProperty), copy.IDesktopSolutionItemDTOs[0].IDesktopAppItemDTO != null);

            IDesktopFlowChart chart = new IDesktopFlowChart();
            chart.interfaceName = "IFlowChartService";
            chart.methodName = "GetFlowChart";
            chart.titles = new List<IDesktopFlowChartItem> { new IDesktopFlowChartItem { code = "t1", text = input[0] } };
            chart.photos = new List<IDesktopFlowChartItem> { new IDesktopFlowChartItem { code = "p1", title = app.Name, url = app.Url, isEnable = true,
                left = "10px", top = "20px", items = new List<IDesktopFlowChartItemItem> { new IDesktopFlowChartItemItem { code = "new", text = "新增", isEnable = true } } } };
            // NullValueHandling.Ignore drops every property left null. For example, the title
            // entry sets only code and text, so no url or title key appears for it.
            Console.WriteLine(JsonConvert.SerializeObject(chart, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
        }
    }
}
