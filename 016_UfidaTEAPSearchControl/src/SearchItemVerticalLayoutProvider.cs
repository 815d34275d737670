/*
 * Stacks search filter controls vertically, one per table row. Items sharing a RepelGroup are
 * gathered into a captioned Panel that takes the row where the group first appears. AddControls
 * builds the table and keeps it in a field. ApplyLayout then gives every control the plan's
 * widths, numbers tab stops from 1 in table order and sets the table width.
 */
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.SearchControl
{
    /// <summary>
    /// 垂直输出模式，即每个查询控件占一行
    /// </summary>
    public class SearchItemVerticalLayoutProvider : ISearchItemLayoutProvider
    {
        /// <summary>
        /// Written by AddControls. ApplyLayout does nothing until it is set.
        /// </summary>
        private Lanmeria.EAP.TSystem.Web.UI.WebControls.Table table;
        private Lanmeria.EAP.TSystem.Web.UI.WebControls.Table CreateTable()
        {
            Lanmeria.EAP.TSystem.Web.UI.WebControls.Table tb = new TableContainer { CssClass = "ItemsTable", CellPadding = 0, CellSpacing = 0 };
            return tb;
        }
        private Lanmeria.EAP.TSystem.Web.UI.WebControls.TableRow CreateRow()
        {
            Lanmeria.EAP.TSystem.Web.UI.WebControls.TableRow row = new Lanmeria.EAP.TSystem.Web.UI.WebControls.TableRow();
            table.Rows.Add(row);
            return row;
        }
        public Lanmeria.EAP.TSystem.Web.UI.WebControls.WebControl AddControls(IList<FilterControl> searchItemControls,
                                           SearchPlanControl planControl)
        {
            table = CreateTable();
            //标题分组容器，避免一组相互具备排斥规则的单元格被包裹在多个Panel里面；
            IDictionary<string, Lanmeria.EAP.TSystem.Web.UI.WebControls.Panel> group =
                new Dictionary<string, Lanmeria.EAP.TSystem.Web.UI.WebControls.Panel>();
            foreach (FilterControl fc in searchItemControls)
            {
                if (isDisplayGroup(searchItemControls, fc))
                {
                    #region 创建带标签的分组Panel辅助布局
                    Lanmeria.EAP.TSystem.Web.UI.WebControls.Panel footer = null;
                    // The group dictionary maps group names to panels, so later members of a group
                    // go into the panel made for the first member, whatever items lie between
                    // them.
                    if (group.ContainsKey(fc.PlanItem.SearchItem.RepelGroup))
                    {
                        footer = group[fc.PlanItem.SearchItem.RepelGroup];
                    }
                    else
                    {
                        footer = new Lanmeria.EAP.TSystem.Web.UI.WebControls.Panel();
                        // The panel ID and the dictionary key are the raw group name; only the
                        // caption has the /tOR marker removed.
                        footer.ID = fc.PlanItem.SearchItem.RepelGroup;
                        footer.CssClass = "FilterItemGroup";
                        footer.EnableViewState = false;
                        footer.GroupingText = fc.PlanItem.SearchItem.RepelGroup;
                        //如果是排斥组，则剔除组文本中标记是排斥字符串；
                        if (fc.PlanItem.SearchItem.RepelGroup.IndexOf("/tOR") > -1)
                        {
                            footer.GroupingText = fc.PlanItem.SearchItem.RepelGroup.Replace("/tOR", string.Empty);
                        }
                        group.Add(footer.ID, footer);
                        // A group's row is added only when its panel is created, so each group
                        // takes one row at its first member's position.
                        Lanmeria.EAP.TSystem.Web.UI.WebControls.TableRow groupRow = CreateRow();
                        Lanmeria.EAP.TSystem.Web.UI.WebControls.TableCell groupCell = new Lanmeria.EAP.TSystem.Web.UI.WebControls.TableCell();
                        groupCell.Controls.Add(footer);
                        groupRow.Cells.Add(groupCell);
                    }
                    // The control records its panel through GroupBox and goes into the panel, not
                    // into a cell of its own.
                    fc.GroupBox = footer;
                    footer.Controls.Add(fc);
                    #endregion
                }
                else
                {
                    var currRow = CreateRow();
                    var currCell = new Lanmeria.EAP.TSystem.Web.UI.WebControls.TableCell();
                    currCell.Controls.Add(fc);
                    currRow.Cells.Add(currCell);
                }
            }
            return table;
        }
        /// <summary>
        ///是否要输出组标题以辅助布局，如果只有一项则不需要输出；
        ///同名，并且项目数大于1，则输出
        ///</summary>
        ///<param name="searchItemControls">表明：条件项集合</param>
        ///<param name="item">表明：查询条件项</param>

        ///<returns>如果同名，并且项目数大于1，则输出分组</returns>
        private bool isDisplayGroup(IList<FilterControl> searchItemControls, FilterControl item)
        {
            // A null or empty group means no panel. A group name without /tOR is always grouped,
            // even with one member. A name containing /tOR is grouped only when at least two
            // controls carry exactly that name, so a lone 'A/tOR' item stays in a plain row.
            var displayGroup = false;
            var i = 0;
            var paraRepelGroup = item.PlanItem.SearchItem.RepelGroup;
            if (String.IsNullOrEmpty(paraRepelGroup))
            {
                return displayGroup;
            }


            if (paraRepelGroup.IndexOf("/tOR") != -1)
            {
                foreach (FilterControl searchItemControl in searchItemControls)
                {
                    if (searchItemControl.PlanItem.SearchItem.RepelGroup == paraRepelGroup)
                    {
                        i++;
                    }

                    // Counting stops as soon as a second match is seen.
                    if (i > 1)
                    {
                        displayGroup = true;
                        break;
                    }
                }
            }
            else
            {
                displayGroup = true;
            }

            return displayGroup;
        }

        public void ApplyLayout(SearchPlanControl planControl)
        {

            var controls = planControl.FilterControls;
            // Returns without changes when the plan has no control list or AddControls has not
            // built a table.
            if (controls == null || table == null)
            {
                return;
            }
            foreach (FilterControl fc in controls)
            {
                // Unlike the horizontal layout, no per-control attribute can keep its own width
                // here.
                fc.TitleWidth = planControl.TitleWidth;
                fc.ControlWidth = planControl.ControlWidth;
            }
            // Tab order follows the table: rows, then cells, then controls. Each panel's filter
            // controls are numbered in the order they were added, so group members get consecutive
            // numbers.
            short i = 1;
            foreach (Lanmeria.EAP.TSystem.Web.UI.WebControls.TableRow row in table.Rows)
            {
                foreach (Lanmeria.EAP.TSystem.Web.UI.WebControls.TableCell cell in row.Cells)
                {
                    foreach (Lanmeria.EAP.TSystem.Web.UI.Control ctrl in cell.Controls)
                    {
                        if (ctrl is Lanmeria.EAP.TSystem.Web.UI.WebControls.Panel)
                        {
                            foreach (Lanmeria.EAP.TSystem.Web.UI.Control currCtrl in
                                (ctrl as Lanmeria.EAP.TSystem.Web.UI.WebControls.Panel).Controls)
                            {
                                if (currCtrl is FilterControl)
                                {
                                    (currCtrl as FilterControl).TabIndex = i++;
                                }
                            }
                        }
                        else if (ctrl is FilterControl)
                        {
                            (ctrl as FilterControl).TabIndex = i++;
                        }
                    }
                }
            }

            // The width uses LayoutColumns even though each row holds one control: 3 * (80 + 150 +
            // 10) + 10 = 730 px.
            table.Width = Lanmeria.EAP.TSystem.Web.UI.WebControls.Unit.Pixel(
                    planControl.LayoutColumns * ((int)(planControl.TitleWidth.Value) + (int)(planControl.ControlWidth.Value) + 10) + 10);
        }
    }
}
