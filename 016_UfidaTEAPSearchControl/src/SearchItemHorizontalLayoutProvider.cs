/*
 * Lays search filter controls out as a grid table whose column count comes from the plan control.
 * AddControls builds the table and keeps it in a field. ApplyLayout runs afterwards: it sets title
 * and control widths, widens spanning cells and sizes the table. Multi combo box types get a row
 * to themselves. When IsFillRowForBetween is set, 'between' items also get their own row, and a
 * short row ahead of one can be stretched.
 */
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.SearchControl
{
    /// <summary>
    /// Table subtype marked ViewStateModeById. Both layout providers build their grids from it.
    /// </summary>
    [Lanmeria.EAP.TSystem.Web.UI.ViewStateModeById]
    class TableContainer : Lanmeria.EAP.TSystem.Web.UI.WebControls.Table
    {

    }
    /// <summary>
    /// 水平定制布局提供器
    /// </summary>
    public class SearchItemHorizontalLayoutProvider:ISearchItemLayoutProvider
    {
        /// <summary>
        /// Set by AddControls and read by CreateRow and ApplyLayout, so AddControls must run first.
        /// Each call replaces the previous table.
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
        /// <summary>
        /// 向控件中添加查询控件
        /// </summary>
        /// <param name="searchItemControls"></param>
        /// <param name="planControl"></param>
        public Lanmeria.EAP.TSystem.Web.UI.WebControls.WebControl AddControls(IList<FilterControl> searchItemControls,
                                      SearchPlanControl planControl)
        {
            table = CreateTable();

            // The first row is created before the loop, so an empty list still yields a table with
            // one empty row.
            var currRow = CreateRow();
            int i = -1;
            foreach (FilterControl fc in searchItemControls)
            {
                i++;
                Lanmeria.EAP.TSystem.Web.UI.WebControls.TableCell currCell = new Lanmeria.EAP.TSystem.Web.UI.WebControls.TableCell();
                // A multi combo box item opens a new row unless the current one is empty, then
                // sits alone, because the next item sees its type and wraps too.
                if (fc.PlanItem.SearchItem.CtrlInfo.ControlType ==
                    Ufida.T.EAP.QueryExt.DTO.ControlType.MultiComboboxTextbox ||
                    fc.PlanItem.SearchItem.CtrlInfo.ControlType ==
                    Ufida.T.EAP.QueryExt.DTO.ControlType.MultiVoucherTypeComboboxTextbox)
                {
                    if (currRow.Cells.Count != 0)
                    {
                        currRow = CreateRow();
                    }
                    currCell.Controls.Add(fc);
                    currRow.Cells.Add(currCell);
                }
                else if (planControl.IsFillRowForBetween)
                {
                    #region 补满行并处理“介于”类控件在各种情况下的输出布局
                    //如果当前项为“介于类”,根据需要自动生成“到”项目；然后，若当前项已超过本行的列数，自动插入新行；否则，填满本行的列数；
                    if (fc.PlanItem.SearchItem.IsBetween)
                    {
                        // A 'between' item gets the 到 caption for its second field and starts on a
                        // fresh row.
                        fc.BetweenTitle = "到";
                        if (currRow.Cells.Count != 0)
                        {
                            currRow = CreateRow();
                        }

                    }
                    //如果当前项上一项为“介于类”，且它输出到了表格中，标识上一个控件在列对应位置上已输出了两个查询控件，且自动插入新行；
                    //如果当前项不是“介于类”，且单元格数等于设置的列数，则自动插入行；
                    else if ((i > 0 && (searchItemControls[i - 1].PlanItem.SearchItem.IsBetween ||
                        searchItemControls[i - 1].PlanItem.SearchItem.CtrlInfo.ControlType ==
                        Ufida.T.EAP.QueryExt.DTO.ControlType.MultiComboboxTextbox ||
                        searchItemControls[i - 1].PlanItem.SearchItem.CtrlInfo.ControlType ==
                        Ufida.T.EAP.QueryExt.DTO.ControlType.MultiVoucherTypeComboboxTextbox)) ||
                        currRow.Cells.Count == planControl.LayoutColumns)
                    {
                        currRow = CreateRow();
                    }
                    currCell.Controls.Add(fc);
                    currRow.Cells.Add(currCell);
                    #endregion
                }
                else
                {
                    //上一个查询项是文本编辑下拉框控件，重新插入行；
                    //当前单元格数等于列布局数，插入新行；
                    if ((i > 0 &&
                         (searchItemControls[i - 1].PlanItem.SearchItem.CtrlInfo.ControlType ==
                         Ufida.T.EAP.QueryExt.DTO.ControlType.MultiComboboxTextbox ||
                         searchItemControls[i - 1].PlanItem.SearchItem.CtrlInfo.ControlType ==
                         Ufida.T.EAP.QueryExt.DTO.ControlType.MultiVoucherTypeComboboxTextbox) )
                        || currRow.Cells.Count == planControl.LayoutColumns)
                    {
                        currRow = CreateRow();
                    }
                    currCell.Controls.Add(fc);
                    currRow.Cells.Add(currCell);
                }
            }
            return table;
        }

        public void ApplyLayout(SearchPlanControl planControl)
        {
            // Iterates the plan's FilterControls, not the list given to AddControls. The index is
            // also used to look ahead at the next item.
            var controls = planControl.FilterControls;

            int rowIndex = -1;
            foreach (FilterControl fc in controls)
            {
                rowIndex++;
                //设置查询项的某些属性以便保持布局一致性；
                if (fc.Attributes["SetTitleWidth"] != "1")
                {
                    // A control whose SetTitleWidth or SetControlWidth attribute is '1' keeps its
                    // own width.
                    fc.TitleWidth = planControl.TitleWidth;
                }

                if (fc.Attributes["SetControlWidth"] != "1")
                {
                    fc.ControlWidth = planControl.ControlWidth;
                }
                //获取查询项的上级元素为表格单元格；
                var cell = fc.Parent as Lanmeria.EAP.TSystem.Web.UI.WebControls.TableCell;
                // Controls not placed directly in a table cell keep the widths just set and get no
                // span.
                if (cell != null)
                {
                    var row = cell.Parent as Lanmeria.EAP.TSystem.Web.UI.WebControls.TableRow;
                    //如果是文字编辑控件和多行编辑控件则设置单元格的合并列数为查询控件的列布局数，宽度为设置的列数加标题的宽度；
                    if (fc.PlanItem.SearchItem.CtrlInfo.ControlType == Ufida.T.EAP.QueryExt.DTO.ControlType.MultiComboboxTextbox ||
                        fc.PlanItem.SearchItem.CtrlInfo.ControlType == Ufida.T.EAP.QueryExt.DTO.ControlType.MultiVoucherTypeComboboxTextbox)
                    {
                        // The width covers every control column plus one title: ControlWidth 150,
                        // TitleWidth 80 and 3 columns give 530 px.
                        fc.ControlWidth = Lanmeria.EAP.TSystem.Web.UI.WebControls.Unit.Pixel(
                            (int)(planControl.ControlWidth.Value * planControl.LayoutColumns +planControl.TitleWidth.Value));
                       cell.ColumnSpan = planControl.LayoutColumns;
                    }
                        //如果是其它控件则对“介于类”和“其它类”分别处理
                    else if (planControl.IsFillRowForBetween)
                    {
                        //如果是“介于类”，则增大控件显示宽度，设置“介于”前居中方式；设置“介于”后居右；
                        //设置单元格的合并列数为查询控件的列布局数；
                        if (fc.PlanItem.SearchItem.IsBetween)
                        {
                            // A between item spans the full row minus one title: (150 + 80) * 3 -
                            // 80 = 610 px. Its second caption gets the same width as the first.
                            fc.ControlWidth = Lanmeria.EAP.TSystem.Web.UI.WebControls.Unit.Pixel(
                                                                (int)((planControl.ControlWidth.Value + planControl.TitleWidth.Value) *
                                                                 planControl.LayoutColumns - planControl.TitleWidth.Value));
                            fc.BetweenTitleWidth = fc.TitleWidth;
                            cell.ColumnSpan = planControl.LayoutColumns;
                        }
                            //如果不是“介于类”且未占满，则增大控件显示宽度并设置单元格的合并列数为剩余的列数
                        else if (row.Cells.Count + 1 < planControl.LayoutColumns && (rowIndex == controls.Count - 1 || controls[rowIndex + 1].PlanItem.SearchItem.IsBetween))
                        {
                            // Row.Cells.Count includes this cell. With 3 columns and this cell
                            // alone in its row, 1 + 1 < 3 holds, so it spans 2 columns and gets
                            // (150 + 80) * 2 - 80 = 380 px. With two cells in the row the test
                            // fails and nothing is stretched.
                            cell.ColumnSpan = planControl.LayoutColumns - row.Cells.Count;
                            fc.ControlWidth = Lanmeria.EAP.TSystem.Web.UI.WebControls.Unit.Pixel(
                                                                (int)((planControl.ControlWidth.Value + planControl.TitleWidth.Value) * (planControl.LayoutColumns - row.Cells.Count) -
                                                                planControl.TitleWidth.Value));
                        }
                    }
                }
            }


            if (table != null)
            {
                // Fewer than three controls size the table for two columns: 2 * (80 + 150 + 10) +
                // 10 = 490 px. The width is set only when AddControls has built a table.
                var width = controls.Count < 3 ? 2 : planControl.LayoutColumns;
                table.Width = Lanmeria.EAP.TSystem.Web.UI.WebControls.Unit.Pixel(
                    width * ((int)planControl.TitleWidth.Value + (int)planControl.ControlWidth.Value + 10) + 10);
            }
        }
    }
}
