/*
 * Builds the data for a set of dashboard charts in one request. A custom date range is first
 * widened to whole months, and on a refresh request a data pool is rebuilt before anything is
 * read. The report service is then queried once for each requested report key, and each returned
 * Root is stored in a dictionary under that key. A few keys have their Root reshaped before it is
 * stored: one has its rows split into chart and grid lists, one gets column totals scaled by an
 * amount-unit setting and attached as extra data, and one merges two service calls into a single
 * Root. The result also carries yesterday's date as a filter end date and is handed out through
 * ReturnData rather than returned.
 */
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DataStruct;
using Ufida.T.RCHK.DTO;
using Ufida.T.RCHK.DTO.RequestDto;
using Ufida.T.RCHK.Interface;
using Ufida.T.BAP.Base;
using System;
using System.Collections.Generic;

namespace Ufida.T.RCHK.UIP
{
    /// <summary>
    /// Typed on the request context it reads and the YlfxLoadInfo it builds. The result leaves
    /// through the ReturnData property set at the end of ExternalExcute, not through a return
    /// value.
    /// </summary>
    public class YlfxLoadDataAction : AbsAction<YlfxRequestContext, YlfxLoadInfo>
    {
        /// <summary>
        /// ReturnData is assigned only as the last step. Any exception along the way leaves it
        /// unset: a failed pool refresh, a failing service call, a malformed range, or a duplicate
        /// key added to the dictionary.
        /// </summary>
        protected override void ExternalExcute(YlfxRequestContext paras)
        {
            // A period type of -1 with a non-empty range means a custom "start,end" range. Both
            // ends are widened to whole months and written back into paras.range, so every service
            // call below sees the widened range. The range must contain a comma, or index [1]
            // throws IndexOutOfRangeException. A null or empty range is passed on unchanged.
            if (paras.QueryPeriodType == -1 && !string.IsNullOrEmpty(paras.range)) {
                string start = paras.range.Split(',')[0];
                string end = paras.range.Split(',')[1];
                // Moves start to day 1 of its month: AddDays(1 - Day). For example, a start on day
                // 17 gets AddDays(-16) and lands on day 1 of the same month. DateTime.Parse uses
                // the current culture, so the input text must match it.
                start = TPDateTime.ToString(DateTime.Parse(start).AddDays(1 - DateTime.Parse(start).Day), (TPDateTime.ToStringStyle)2);
                // Moves end to the last day of its month. It adds one month, then steps back by
                // the day-of-month of that shifted date. An end on the 17th of a 30-day month goes
                // to the 17th of the next month, minus 17 days gives the 30th. An end on the 31st
                // before a 30-day month is clamped by AddMonths to the 30th, minus 30 days gives
                // the 31st.
                end = TPDateTime.ToString(DateTime.Parse(end).AddMonths(1).AddDays(0 - DateTime.Parse(end).AddMonths(1).Day), (TPDateTime.ToStringStyle)2);
                paras.range = start + "," + end;
            }

            // Only the "refresh" path can change this flag, and a false result there throws. So
            // the report loop below is reached only with the flag still true.
            bool updateDataPool = true;
            if (paras.fromAction == "refresh") {
                // The comparison with "refresh" is an exact, case-sensitive string match. The pool
                // is rebuilt before any chart data is read, so the charts in this same response
                // reflect the rebuilt pool.
                updateDataPool = ServiceFactory.getService<IRCHKRun>().RCHKRunDataPool();
                if (!updateDataPool) {
                    throw new Exception("RCHKRunDataPool error");
                }
            }

            IRCHKReportService service = ServiceFactory.getService<IRCHKReportService>();
            string userId = BusinessContext.Current.UserInfo.UserID;
            // Only the first department id is used, and -1 stands for "no department". It is sent
            // to the service as text, so -1 becomes "-1".
            int deptId = -1;
            if (paras.DepartmentIds != null && paras.DepartmentIds.Length > 0)
                deptId = paras.DepartmentIds[0];
            YlfxLoadInfo info = new YlfxLoadInfo();
            // Each stored Root is keyed by the request's report key, not by the service report id.
            // Dictionary.Add throws ArgumentException on a duplicate, so a queryReportKeys list
            // that repeats a handled key fails the whole request. Keys that match no branch are
            // skipped silently and add nothing.
            info.roots = new Dictionary<string, Root>();

            if (updateDataPool && paras.queryReportKeys != null) {
                // Each branch maps one report key to one GetChartData call. The arguments are
                // positional: report id, period type, the possibly widened range, then the
                // department id, an extra selector and a mode. Branches differ only in which of
                // these they fill.
                foreach (var rptKey in paras.queryReportKeys) {
                    if (rptKey == "CPM_HomePage_MonthLaborCapacityOfEmployee") {
                        // Here the report key and the service report id differ by a prefix.
                        // Renaming one side does not rename the other.
                        var root = service.GetChartData("HomePage_MonthLaborCapacityOfEmployee", paras.QueryPeriodType, paras.range, string.Empty, deptId.ToString(), string.Empty, string.Empty);
                        info.roots.Add("CPM_HomePage_MonthLaborCapacityOfEmployee", root);
                    } else if (rptKey == "RCHK_HomePage_NetProfit") {
                        var root = service.GetChartData("HomePage_NetProfit", paras.QueryPeriodType, paras.range, string.Empty, deptId.ToString(), string.Empty, string.Empty);
                        info.roots.Add("RCHK_HomePage_NetProfit", root);
                    } else if (rptKey == "RCHK_HomePage_CostExpenseRate") {
                        var root = service.GetChartData("HomePage_CostExpenseRate", paras.QueryPeriodType, paras.range, string.Empty, deptId.ToString(), string.Empty, string.Empty);
                        info.roots.Add("RCHK_HomePage_CostExpenseRate", root);
                    } else if (rptKey == "srykphd") {
                        var root = service.GetChartData("srykphdfx", paras.QueryPeriodType, paras.range, string.Empty, deptId.ToString(), string.Empty, string.Empty);
                        // dealSrykphdRoot changes this Root in place, adding extra data, before
                        // the Root is stored.
                        dealSrykphdRoot(root);
                        info.roots.Add("srykphd", root);
                    } else if (rptKey == "ykphsjd") {
                        // The key "ykphsjd" is served by the report id "ykphdsjfx". The two
                        // strings are not the same.
                        var root = service.GetChartData("ykphdsjfx", paras.QueryPeriodType, paras.range, string.Empty, deptId.ToString(), string.Empty, string.Empty);
                        info.roots.Add("ykphsjd", root);
                    } else if (rptKey == "lrzzfx") {
                        var root = service.GetChartData("lrzzfx", paras.QueryPeriodType, paras.range, string.Empty, deptId.ToString(), string.Empty, string.Empty);
                        info.roots.Add("lrzzfx", root);
                    } else if (rptKey == "sbfysrb") {
                        var root = service.GetChartData("sbfysrb", paras.QueryPeriodType, paras.range, string.Empty, deptId.ToString(), string.Empty, string.Empty);
                        info.roots.Add("sbfysrb", root);
                    } else if (rptKey == "bmgxph") {
                        var root = service.GetChartData("bmgxph", paras.QueryPeriodType, paras.range, string.Empty, deptId.ToString(), string.Empty, string.Empty);
                        info.roots.Add("bmgxph", root);
                    }else if (rptKey == "bmmbjlpcfx") {
                        var root = service.GetChartData("bmmbjlpcfx", paras.QueryPeriodType, paras.range, string.Empty, deptId.ToString(), string.Empty, string.Empty);
                        info.roots.Add("bmmbjlpcfx", root);
                    }else if (rptKey == "bmmbsrpcfx") {
                        var root = service.GetChartData("bmmbsrpcfx", paras.QueryPeriodType, paras.range, string.Empty, deptId.ToString(), string.Empty, string.Empty);
                        info.roots.Add("bmmbsrpcfx", root);
                    }else if (rptKey == "bmfydb") {
                        var root = service.GetChartData("bmfydb", paras.QueryPeriodType, paras.range, string.Empty, deptId.ToString(), string.Empty, string.Empty);
                        info.roots.Add("bmfydb", root);
                    } else if (rptKey == "fyzl") {
                        // Makes two service calls and merges them into one chart/grid Root; it
                        // does not use the loop's service instance.
                        var root = getRealDataFyzl(paras);
                        info.roots.Add("fyzl", root);
                    } else if (rptKey == "bdfyydfx") {
                        // The selector defaults to "-1" when the parameter is absent.
                        // DynamicParameters is dereferenced with no null check here, so it must be
                        // non-null whenever this key is requested, or a NullReferenceException is
                        // thrown.
                        string bdfyydfxZdyfy = "-1";
                        if (paras.DynamicParameters.ContainsKey("selectedFyBdfyydfx")) {
                            bdfyydfxZdyfy = paras.DynamicParameters["selectedFyBdfyydfx"];
                        }
                        var root = service.GetChartData("bdfyydfx", paras.QueryPeriodType, paras.range, string.Empty, deptId.ToString(), bdfyydfxZdyfy, string.Empty);
                        info.roots.Add("bdfyydfx", root);

                    } else if (rptKey == "bdfyydfxnd") {
                        // Reads the same dynamic parameter, "selectedFyBdfyydfx", as the bdfyydfx
                        // branch, so both reports always follow one selection.
                        string bdfyydfxZdyfy = "-1";
                        if (paras.DynamicParameters.ContainsKey("selectedFyBdfyydfx")) {
                            bdfyydfxZdyfy = paras.DynamicParameters["selectedFyBdfyydfx"];
                        }
                        var root = service.GetChartData("bdfyydfxnd", paras.QueryPeriodType, paras.range, string.Empty, deptId.ToString(), bdfyydfxZdyfy, string.Empty);
                        info.roots.Add("bdfyydfxnd", root);

                    } else if (rptKey == "fysrxxqs") {
                        // The same default-then-override pattern, but with its own parameter key.
                        // The local variable name is shared with the other branches, yet the value
                        // comes from a different key.
                        string bdfyydfxZdyfy = "-1";
                        if (paras.DynamicParameters.ContainsKey("selectedFysrxxqsZdyfy")) {
                            bdfyydfxZdyfy = paras.DynamicParameters["selectedFysrxxqsZdyfy"];
                        }
                        var root = service.GetChartData("fysrxxqs", paras.QueryPeriodType, paras.range, string.Empty, deptId.ToString(), bdfyydfxZdyfy, string.Empty);
                        info.roots.Add("fysrxxqs", root);
                    } else if (rptKey == "fyfxbmfydb") {
                        // Uses the parameter key "selectedBmfydbZdyfy". As above,
                        // DynamicParameters must be non-null for this report key.
                        string bdfyydfxZdyfy = "-1";
                        if (paras.DynamicParameters.ContainsKey("selectedBmfydbZdyfy")) {
                            bdfyydfxZdyfy = paras.DynamicParameters["selectedBmfydbZdyfy"];
                        }
                        var root = service.GetChartData("fyfxbmfydb", paras.QueryPeriodType, paras.range, string.Empty, deptId.ToString(), bdfyydfxZdyfy, string.Empty);
                        info.roots.Add("fyfxbmfydb", root);
                    } else if (rptKey == "cbfxCbzl") {
                        // The cost reports pass an empty department argument, so the selected
                        // department is not sent for them. This Root is replaced by the new one
                        // that dealCbfxcbzlRoot builds.
                        var root = service.GetChartData("cbfxcbzl", paras.QueryPeriodType, paras.range, string.Empty, string.Empty, string.Empty, string.Empty);
                        info.roots.Add("cbfxCbzl", dealCbfxcbzlRoot(root));
                    } else if (rptKey == "cbfxCbydfx") {
                        // This key and cbfxCbydfxChfl call the same report id and differ only in
                        // the last argument, "1" versus "2". The cbfxXscbfx pair below follows the
                        // same scheme.
                        var root = service.GetChartData("cbfxcgcbfx", paras.QueryPeriodType, paras.range, string.Empty, string.Empty, string.Empty, "1");
                        info.roots.Add("cbfxCbydfx", root);
                    }else if (rptKey == "cbfxCbydfxChfl") {
                        var root = service.GetChartData("cbfxcgcbfx", paras.QueryPeriodType, paras.range, string.Empty, string.Empty, string.Empty, "2");
                        info.roots.Add("cbfxCbydfxChfl", root);
                    }else if (rptKey == "cbfxXscbfx") {
                        var root = service.GetChartData("cbfxxscbfx", paras.QueryPeriodType, paras.range, string.Empty, string.Empty, string.Empty, "1");
                        info.roots.Add("cbfxXscbfx", root);
                    }else if (rptKey == "cbfxXscbfxChfl") {
                        var root = service.GetChartData("cbfxxscbfx", paras.QueryPeriodType, paras.range, string.Empty, string.Empty, string.Empty, "2");
                        info.roots.Add("cbfxXscbfxChfl", root);
                    }else if (rptKey == "cbfxCkcbdb") {
                        //库仓成本对比
                        string dispStat = paras.DynamicParameters != null && paras.DynamicParameters.ContainsKey("selectedJccbfxDispStat") ? paras.DynamicParameters["selectedJccbfxDispStat"] : "0";
                        // Unlike the other selector branches, this one null-checks
                        // DynamicParameters and defaults to "0". The mapping runs in reverse: "0"
                        // sends "3", "1" sends "2", and "2" sends "1". Any other value adds no
                        // entry for this key.
                        if (dispStat == "0") {
                            var root = service.GetChartData("cbfxjccbfx", paras.QueryPeriodType, paras.range, string.Empty, string.Empty, string.Empty, "3");
                            info.roots.Add("cbfxCkcbdb", root);
                        } else if (dispStat == "1") {
                            var root = service.GetChartData("cbfxjccbfx", paras.QueryPeriodType, paras.range, string.Empty, string.Empty, string.Empty, "2");
                            info.roots.Add("cbfxCkcbdb", root);
                        } else if (dispStat == "2") {
                            var root = service.GetChartData("cbfxjccbfx", paras.QueryPeriodType, paras.range, string.Empty, string.Empty, string.Empty, "1");
                            info.roots.Add("cbfxCkcbdb", root);
                        }
                    }
                }
            }

            // res and info refer to the same object, so setting filterEndDate on res also sets it
            // on the ReturnData value.
            var res = info;

            // Always yesterday by the server's local clock, set even when no report keys were
            // requested.
            res.filterEndDate = TPDateTime.ToString(DateTime.Now.AddDays(-1), TPDateTime.ToStringStyle.YYYYMMDD);

            this.NeedSerializerReturnData = true;
            this.ReturnData = info;
        }
        //模拟数据 成本幅中的“成本分析中” 成本幅中的“销售成本分析中”
        private Root getDemoDataCbfxXscbfx() {
            //返回分类   名称   x量2017年  2018年  2019年  2020年  环比
            var data = new List<string[]>();
            data.Add(new string[] { "分类1", "存货1", "5003", "0.24", "0.24", "0.24", "0.24", "0.50", "0.24" });
            data.Add(new string[] { "分类2", "存货2", "5003", "0.5", "0.5", "0.5", "0.5", "0.20", "0.52" });
            data.Add(new string[] { "分类3", "存货3", "12943", "0.12", "0.12", "0.12", "0.12", "0.30", "0.12" });
            data.Add(new string[] { "分类4", "存货42", "800", "0.08", "0.08", "0.08", "0.08", "0.70", "0.08" });
            data.Add(new string[] { "分类5", "存货51", "20132", "0.2", "0.2", "0.2", "0.2", "0.150", "0.2" });
            data.Add(new string[] { "分类6", "存货63", "5003", "0.24", "0.24", "0.24", "0.24", "0.35", "0.24" });
            data.Add(new string[] { "分类7", "存货72", "12943", "0.12", "0.12", "0.12", "0.12", "0.67", "0.12" });
            data.Add(new string[] { "分类8", "存货81", "800", "0.08", "0.08", "0.08", "0.08", "0.886", "0.08" });
            data.Add(new string[] { "分类5", "存货53", "20132", "0.2", "0.2", "0.2", "0.2", "0.453", "0.2" });
            data.Add(new string[] { "分类6", "存货61", "5003", "0.24", "0.24", "0.24", "0.24", "0.345", "0.24" });
            return new Root() { data = data }; ;
        }

        //模拟数据 成本幅中的“成本分析中” 成本幅中的“销售成本分析中”
        private Root getDemoDataCbfxXscbfxChfl() {
            //返回分类   名称   x量2017年  2018年  2019年  2020年  环比
            var data = new List<string[]>();
            data.Add(new string[] { "分类1", "5003", "0.24", "0.24", "0.24", "0.24", "0.50", "0.24" });
            data.Add(new string[] { "分类2", "5003", "0.5", "0.5", "0.5", "0.5", "0.20", "0.52" });
            data.Add(new string[] { "分类3", "12943", "0.12", "0.12", "0.12", "0.12", "0.30", "0.12" });
            data.Add(new string[] { "分类4", "800", "0.08", "0.08", "0.08", "0.08", "0.70", "0.08" });
            data.Add(new string[] { "分类5", "20132", "0.2", "0.2", "0.2", "0.2", "0.150", "0.2" });
            data.Add(new string[] { "分类6", "5003", "0.24", "0.24", "0.24", "0.24", "0.35", "0.24" });
            data.Add(new string[] { "分类7", "12943", "0.12", "0.12", "0.12", "0.12", "0.67", "0.12" });
            data.Add(new string[] { "分类8", "800", "0.08", "0.08", "0.08", "0.08", "0.886", "0.08" });
            data.Add(new string[] { "分类9", "20132", "0.2", "0.2", "0.2", "0.2", "0.453", "0.2" });
            data.Add(new string[] { "分类10", "5003", "0.24", "0.24", "0.24", "0.24", "0.345", "0.24" });
            return new Root() { data = data }; ;
        }

        private Root getDemoDataBdfyydfxNd() {
            //名称   部门1   部门1   数值1（万） 数值2（万）   同比
            var data = new List<string[]>();
            data.Add(new string[] { "费用1", "5003", "4300", "0.24", "6123.00", "-0.18" });
            data.Add(new string[] { "费用2", "6003", "7300", "0.24", "5123.00", "0.36" });
            data.Add(new string[] { "费用1", "7703", "8300", "0.24", "4123.00", "0.57" });
            data.Add(new string[] { "费用2", "5003", "4300", "0.24", "3123.00", "0.23" });
            data.Add(new string[] { "费用2", "5003", "4300", "0.24", "6123.00", "-0.18" });
            data.Add(new string[] { "费用1", "5003", "4300", "0.24", "6123.00", "-0.18" });
            data.Add(new string[] { "费用3", "5003", "4300", "0.24", "6123.00", "-0.18" });

            return new Root() { data = data }; ;
        }


        /// <summary>
        /// Expects data to be a List&lt;List&lt;string&gt;&gt;. Any other type makes the as-cast
        /// return null, and the foreach then throws NullReferenceException. Rows whose first cell
        /// is exactly "Single" become grid rows of cells 1 through 10, so such rows need at least
        /// 11 cells. Other rows with a non-empty first and second cell become chart pairs, and all
        /// remaining rows are dropped. For example, the rows ["Single", a..j], ["x", "100"] and
        /// ["", "5"] give one grid row, one chart pair ["x", "100"], and one dropped row.
        /// </summary>
        private Root dealCbfxcbzlRoot(Root cbfxcbzlRoot) {
            var dlist = cbfxcbzlRoot.data as List<List<string>>;
            var chartdata = new List<string[]>();
            var griddata = new List<string[]>();
            var sdata = new Dictionary<string, List<string[]>>();
            foreach (var item in dlist) {
                if (item[0] == "Single") {
                    griddata.Add(new string[] { item[1], item[2], item[3], item[4], item[5], item[6], item[7], item[8], item[9], item[10] });
                } else if (!string.IsNullOrEmpty(item[0]) && !string.IsNullOrEmpty(item[1])) {
                    chartdata.Add(new string[] { item[0], item[1] });
                }
            }
            // The new Root's data is a dictionary with exactly the keys "chart" and "grid", even
            // when both lists are empty.
            sdata.Add("chart", chartdata);
            sdata.Add("grid", griddata);
            var r = new Root();
            r.data = sdata;
            r.tips = new Tips();
            // Tips are copied only when at least one chart pair exists; otherwise the Root keeps
            // an empty Tips. When copying, the source Root's tips must be non-null.
            if (chartdata.Count > 0) {
                r.tips.type = cbfxcbzlRoot.tips.type; ;
                r.tips.text = cbfxcbzlRoot.tips.text;
            }
            return r;
        }


        /// <summary>
        /// Sums cells 1 through 6 over all rows; cell 0 is not summed. Each total is divided by an
        /// amount-unit divisor and rounded to two places. The results are stored in a one-row
        /// SettingTable under the key "formula" in the Root's extraData. Every row needs at least
        /// seven cells.
        /// </summary>
        private void dealSrykphdRoot(Root srykphdRoot) {
            //单位从设置AmountUnit中获取，启用时除数为1，否则需要除以10000
            var settingTable = ServiceFactory.getService<ISettingOperation>().getSettingList("AmountUnit").settingObjects["default"];
            // The divisor is 1 only when cell 0 of the setting's first row is "1" and cell 2 is
            // "1" or "True"; otherwise it is 10000. The match is exact text, so "true" in lower
            // case gives 10000.
            int diamon = settingTable.rowData[0][0] == "1" && (settingTable.rowData[0][2] == "1" || settingTable.rowData[0][2] == "True") ? 1 : 10000;

            // If data is not a List<List<string>>, the as-cast gives null and the loop throws
            // NullReferenceException.
            var dlist = srykphdRoot.data as List<List<string>>;
            decimal jl = 0;
            decimal sr = 0;
            decimal cb = 0;
            decimal bdfy = 0;
            decimal gdfy = 0;
            decimal zjcb = 0;
            foreach (var item in dlist) {
                // Each column's own cell is tested for emptiness, and an empty cell adds zero to
                // its total.
                // Non-empty cells must parse as decimals or Convert throws.
                jl = jl + Convert.ToDecimal(item[1].Length == 0 ? "0" : item[1]);
                sr = sr + Convert.ToDecimal(item[2].Length == 0 ? "0" : item[2]);
                cb = cb + Convert.ToDecimal(item[3].Length == 0 ? "0" : item[3]);
                bdfy = bdfy + Convert.ToDecimal(item[4].Length == 0 ? "0" : item[4]);
                gdfy = gdfy + Convert.ToDecimal(item[5].Length == 0 ? "0" : item[5]);
                zjcb = zjcb + Convert.ToDecimal(item[6].Length == 0 ? "0" : item[6]);
            }
            // Math.Round without a MidpointRounding argument rounds halves to even. For example, a
            // total of 1234567 with a divisor of 10000 gives 123.4567, which rounds to 123.46. A
            // total of 1250 gives 0.125, which rounds to 0.12.
            jl = Math.Round(jl /diamon , 2);
            sr = Math.Round(sr / diamon, 2);
            cb = Math.Round(cb / diamon, 2);
            bdfy = Math.Round(bdfy / diamon, 2);
            gdfy = Math.Round(gdfy / diamon, 2);
            zjcb = Math.Round(zjcb / diamon, 2);
            // Cell positions must match the columnMaps indices 0 to 6 set below. The seventh cell
            // holds the divisor itself, mapped as AmountUnit. Decimal.ToString uses the current
            // culture.
            var formula = new string[] { jl.ToString(), sr.ToString(), cb.ToString(), bdfy.ToString(), gdfy.ToString(), zjcb.ToString(), diamon.ToString() };
            var settingTableNew = new SettingTable();
            settingTableNew.columnMaps.Add("jl", 0);
            settingTableNew.columnMaps.Add("sr", 1);
            settingTableNew.columnMaps.Add("cb", 2);
            settingTableNew.columnMaps.Add("bdfy", 3);
            settingTableNew.columnMaps.Add("gdfy", 4);
            settingTableNew.columnMaps.Add("zjcb", 5);
            settingTableNew.columnMaps.Add("AmountUnit", 6);
            settingTableNew.keyColumn = "jl";
            settingTableNew.rowData.Add(formula);

            // Replaces any extraData the service already returned with a dictionary holding only
            // "formula".
            srykphdRoot.extraData = new Dictionary<string, SettingTable>();
            srykphdRoot.extraData.Add("formula", settingTableNew);
        }


        private Root getDemoDataCbfxCkcbdb() {
            //名称   部门1   部门1   数值1（万） 数值2（万）   同比
            var data = new List<string[]>();
            data.Add(new string[] { "仓库1", "0.73", "6100", "8300" });
            data.Add(new string[] { "仓库2", "0.63", "6800", "9300" });
            data.Add(new string[] { "仓库3", "0.14", "7100", "1100" });
            data.Add(new string[] { "仓库4", "0.7", "5100", "7600" });
            data.Add(new string[] { "仓库5", "0.62", "4500", "7300" });
            data.Add(new string[] { "仓库6", "0.18", "2300", "9900" });
            data.Add(new string[] { "仓库7", "0.51", "8900", "18300" });
            data.Add(new string[] { "仓库8", "0.45", "6700", "16700" });
            data.Add(new string[] { "仓库9", "-0.41", "5800", "13500" });
            data.Add(new string[] { "仓库10", "0.54", "6200", "13300" });
            data.Add(new string[] { "仓库11", "0.68", "7100", "11100" });
            data.Add(new string[] { "仓库12", "0.62", "8300", "13300" });


            return new Root() { data = data }; ;
        }

        private Root getDemoDataCbfxCbsrxxqs() {
            //名称  数值1（万） 数值2（万）  
            var data = new List<string[]>();
            data.Add(new string[] { "1月", "6100", "8300" });
            data.Add(new string[] { "2月", "6800", "9300" });
            data.Add(new string[] { "3月", "7100", "1100" });
            data.Add(new string[] { "4月", "5100", "7600" });
            data.Add(new string[] { "5月", "4500", "7300" });
            data.Add(new string[] { "6月", "2300", "9900" });
            data.Add(new string[] { "7月", "8900", "18300" });
            data.Add(new string[] { "8月", "67100", "16700" });
            data.Add(new string[] { "9月", "5800", "-13500" });
            data.Add(new string[] { "10月", "6200", "13300" });
            data.Add(new string[] { "11月", "7100", "11100" });
            data.Add(new string[] { "12月", "8300", "13300" });

            return new Root() { data = data }; ;
        }

        private Root getDemoDataCbfxCbydfx() {
            //返回分类2   名称1   x量2017年  2018年  2019年  2020年  环比
            var data = new List<string[]>();
            data.Add(new string[] { "分类1", "存货1", "5003", "0.24", "0.24", "0.24", "0.24", "0.24", "0.50", "0.24" });
            data.Add(new string[] { "分类2", "存货2", "5003", "0.5", "0.5", "0.5", "0.5", "0.24", "0.20", "0.52" });
            data.Add(new string[] { "分类3", "存货3", "12943", "0.12", "0.12", "0.12", "0.12", "0.24", "0.30", "0.12" });
            data.Add(new string[] { "分类4", "存货42", "800", "0.08", "0.08", "0.08", "0.08", "0.24", "0.70", "0.08" });
            data.Add(new string[] { "分类5", "存货51", "20132", "0.2", "0.2", "0.2", "0.2", "0.24", "0.150", "0.2" });
            data.Add(new string[] { "分类6", "存货63", "5003", "0.24", "0.24", "0.24", "0.24", "0.24", "0.35", "0.24" });
            data.Add(new string[] { "分类7", "存货72", "12943", "0.12", "0.12", "0.12", "0.12", "0.24", "0.67", "0.12" });
            data.Add(new string[] { "分类8", "存货81", "800", "0.08", "0.08", "0.08", "0.08", "0.24", "0.886", "0.08" });
            data.Add(new string[] { "分类5", "存货53", "20132", "0.2", "0.2", "0.2", "0.2", "0.24", "0.453", "0.2" });
            data.Add(new string[] { "分类6", "存货61", "5003", "0.24", "0.24", "0.24", "0.24", "0.24", "0.345", "0.24" });
            return new Root() { data = data }; ;
        }

        private Root getDemoDataCbfxCbydfxChfl() {
            //返回分类   名称   x量2017年  2018年  2019年  2020年  环比
            var data = new List<string[]>();
            data.Add(new string[] { "分类1", "5003", "0.24", "0.24", "0.24", "0.24", "0.24", "0.50", "0.24" });
            data.Add(new string[] { "分类2", "5003", "0.5", "0.5", "0.5", "0.5", "0.24", "0.20", "0.52" });
            data.Add(new string[] { "分类3", "12943", "0.12", "0.12", "0.12", "0.12", "0.24", "0.30", "0.12" });
            data.Add(new string[] { "分类4", "800", "0.08", "0.08", "0.08", "0.08", "0.24", "0.70", "0.08" });
            data.Add(new string[] { "分类5", "20132", "0.2", "0.2", "0.2", "0.2", "0.24", "0.150", "0.2" });
            data.Add(new string[] { "分类6", "5003", "0.24", "0.24", "0.24", "0.24", "0.24", "0.35", "0.24" });
            data.Add(new string[] { "分类7", "12943", "0.12", "0.12", "0.12", "0.12", "0.24", "0.67", "0.12" });
            data.Add(new string[] { "分类8", "800", "0.08", "0.08", "0.08", "0.08", "0.24", "0.886", "0.08" });
            data.Add(new string[] { "分类5", "20132", "0.2", "0.2", "0.2", "0.2", "0.24", "0.453", "0.2" });
            data.Add(new string[] { "分类6", "5003", "0.24", "0.24", "0.24", "0.24", "0.24", "0.345", "0.24" });
            return new Root() { data = data }; ;
        }

        private Root getDemoDataCbfxCbzl() {
            //Root data{chart:[],grid:[]}
            //data.chart=[[],[]]

            //data.grid=[[],[]]
            var data = new Dictionary<string, List<string[]>>();
            //成本-饼图
            var chartData = new List<string[]>();
            chartData.Add(new string[] { "采购货值", "39800" });
            chartData.Add(new string[] { "采购费用2", "49750" });
            chartData.Add(new string[] { "采购费用3", "41790" });
            chartData.Add(new string[] { "采购费用4", "47760" });
            chartData.Add(new string[] { "采购费用5", "19900" });
            data.Add("chart", chartData);
            //成本-表格
            chartData = new List<string[]>();
            //cbzl,yscb,zbfc,jlrb,yskh,gtzj,kh2019,kh2018,yscb
            chartData.Add(new string[] { "0.9", "0.3", "0.5", "7800000", "18000000", "3000000", "0.3", "-0.5", "7800000", "0.89" });

            data.Add("grid", chartData);
            var r = new Root();
            r.data = data;
            r.tips = new Tips();
            r.tips.type = "green";
            r.tips.text = "可从占比比较高的.......";
            return r;
        }

        private Root getDemoDataFyfxbmfydb() {
            //名称   部门1   部门1   数值1（万） 数值2（万）   同比
            var data = new List<string[]>();
            data.Add(new string[] { "生产部", "6100", "8300" });
            data.Add(new string[] { "销售部1", "6800", "9300" });
            data.Add(new string[] { "广告部", "7100", "1100" });
            data.Add(new string[] { "销售部2", "5100", "7600" });
            data.Add(new string[] { "门店1", "4500", "7300" });
            data.Add(new string[] { "门店2", "2300", "9900" });
            data.Add(new string[] { "门店3", "8900", "18300" });
            data.Add(new string[] { "门店4", "67100", "16700" });

            data.Add(new string[] { "门店5", "5800", "13500" });
            data.Add(new string[] { "门店6", "6200", "13300" });
            data.Add(new string[] { "门店7", "7100", "11100" });
            data.Add(new string[] { "门店8", "8300", "13300" });
            //[0]固定费用
            var r = new Root();
            r.data = data;
            r.tips = new Tips();
            r.tips.type = "green";
            r.tips.text = "可从占比比较高的.......";
            return r;
        }

        private Root getDemoDataFysrxxqs() {
            //名称  数值1（万） 数值2（万）  
            var data = new List<string[]>();
            data.Add(new string[] { "1月", "6100", "8300" });
            data.Add(new string[] { "2月", "6800", "9300" });
            data.Add(new string[] { "3月", "7100", "1100" });
            data.Add(new string[] { "4月", "5100", "7600" });
            data.Add(new string[] { "5月", "4500", "7300" });
            data.Add(new string[] { "6月", "2300", "9900" });
            data.Add(new string[] { "7月", "8900", "18300" });
            data.Add(new string[] { "8月", "67100", "16700" });
            data.Add(new string[] { "9月", "5800", "13500" });
            data.Add(new string[] { "10月", "6200", "13300" });
            data.Add(new string[] { "11月", "7100", "11100" });
            data.Add(new string[] { "12月", "8300", "13300" });
            //[0]固定费用
            return new Root() { data = data }; ;
        }

        //bdfyydfxRoot
        private Root getDemoDataBdfyydfx() {
            //名称   部门1   部门1   数值1（万） 数值2（万）   同比
            var data = new List<string[]>();
            data.Add(new string[] { "费用1", "部门1", "5003", "4300", "0.24", "6123.00", "-0.18" });
            data.Add(new string[] { "费用2", "部门1", "6003", "7300", "0.24", "5123.00", "0.36" });
            data.Add(new string[] { "费用1", "部门2", "7703", "8300", "0.24", "4123.00", "0.57" });
            data.Add(new string[] { "费用2", "部门2", "5003", "4300", "0.24", "3123.00", "0.23" });
            data.Add(new string[] { "费用2", "部门3", "5003", "4300", "0.24", "6123.00", "-0.18" });
            data.Add(new string[] { "费用1", "部门3", "5003", "4300", "0.24", "6123.00", "-0.18" });
            data.Add(new string[] { "费用3", "部门1", "5003", "4300", "0.24", "6123.00", "-0.18" });

            return new Root() { data = data }; ;
        }

        private Root getDemoDataFyzl() {
            //Root data{chart:[],grid:[]}
            //data.chart=[[],[]]

            //data.grid=[[],[]]
            var data = new Dictionary<string, List<string[]>>();
            //费用占比
            var chartData = new List<string[]>();
            chartData.Add(new string[] { "固定费用", "6600000" });
            chartData.Add(new string[] { "变动费用", "7800000" });
            data.Add("chart", chartData);
            //费用结构（明细）
            chartData = new List<string[]>();
            chartData.Add(new string[] { "费用1", "变动费用", "5003.00", "0.24", "0.24", "0.24" });
            chartData.Add(new string[] { "费用2", "变动费用", "4503.00", "0.21", "0.22", "0.34" });
            chartData.Add(new string[] { "费用3", "固定费用", "6103.00", "0.28", "0.28", "0.28" });
            chartData.Add(new string[] { "费用4", "变动费用", "7003.00", "0.29", "0.29", "0.29" });
            chartData.Add(new string[] { "费用5", "固定费用", "5803.00", "0.25", "0.25", "0.25" });
            chartData.Add(new string[] { "费用6", "变动费用", "5903.00", "0.26", "0.26", "0.26" });
            chartData.Add(new string[] { "费用7", "固定费用", "4903.00", "0.22", "0.22", "0.22" });

            data.Add("grid", chartData);
            //[0]固定费用
            return new Root() { data = data }; ;
        }

        /// <summary>
        /// Calls "fyzl" for the chart part and "fyzlDetail" for the grid part, with the same
        /// period, range and department. It returns the first call's Root with its data replaced by
        /// a chart/grid dictionary.
        /// </summary>
        private Root getRealDataFyzl(YlfxRequestContext paras) {
            // Typed as object because each service result's data is stored unchanged, whatever its
            // type.
            Dictionary<string, object> pages = new Dictionary<string, object>();
            var service = ServiceFactory.getService<IRCHKReportService>();
            // Only the first department id is used. -1 is passed when none is given, as in the
            // main loop.
            int deptId = -1;
            if (paras.DepartmentIds != null && paras.DepartmentIds.Length > 0)
                deptId = paras.DepartmentIds[0];
            var root = service.GetChartData("fyzl", paras.QueryPeriodType, paras.range, string.Empty, deptId.ToString(), string.Empty, string.Empty);
            pages.Add("chart", root.data);
            var root1 = service.GetChartData("fyzlDetail", paras.QueryPeriodType, paras.range, string.Empty, deptId.ToString(), string.Empty, string.Empty);
            pages.Add("grid", root1.data);
            // Tips and any other fields come from the first call only. Everything except data from
            // the second call is discarded.
            root.data = pages;
            return root;
        }

        private Root getDemoDataBMFYDB() {
            var data = new List<string[]>();
            data.Add(new string[] { "部门1", "1.23", "1.01", "0.97" });
            data.Add(new string[] { "部门2", "1.17", "0.64", "0.19" });
            data.Add(new string[] { "部门3", "0.93", "0.51", "0.87" });
            data.Add(new string[] { "部门4", "0.59", "0.21", "0.94" });
            data.Add(new string[] { "部门5", "1.03", "0.41", "0.99" });
            data.Add(new string[] { "部门6", "0.67", "0.27", "0.87" });
            data.Add(new string[] { "部门7", "1.13", "0.31", "1.07" });
            data.Add(new string[] { "部门8", "1.03", "0.43", "0.91" });
            data.Add(new string[] { "部门9", "0.93", "0.51", "0.77" });
            return new Root() { data = data }; ;

        }

        private Root getDemoDataBMSRPCFX() {
            var data = new List<string[]>();
            data.Add(new string[] { "部门1", "2495", "2195", "2399.56", "2567", "2795.8", "-2995" });
            data.Add(new string[] { "部门2", "5003.22", "5203.22", "5403.22", "5603.22", "5803.22", "5903.22" });
            data.Add(new string[] { "部门3", "12943", "14943", "16943", "18943", "15943", "19943" });
            data.Add(new string[] { "部门4", "800", "1800", "3800", "5800", "7800", "9800" });
            data.Add(new string[] { "部门5", "20132", "21132", "23132", "25132", "27132", "29132" });
            data.Add(new string[] { "部门6", "3435", "3135", "3335", "3535", "7435", "9435" });
            data.Add(new string[] { "部门7", "7890", "1890", "3890", "7590", "7790", "7990" });
            data.Add(new string[] { "部门8", "5789", "5189", "3789", "5589", "7789", "5989" });
            data.Add(new string[] { "部门9", "6453", "6153", "3453", "5453", "7453", "6953" });
            var r = new Root();
            r.data = data;
            r.tips = new Tips();
            r.tips.type = "green";
            r.tips.text = "月盈利目标完成为25日";
            return r;

        }

        private Root getDemoDataBMJLPCFX() {
            var data = new List<string[]>();
            data.Add(new string[] { "部门1", "2495", "2195", "2399.56", "2567", "2795.8", "-2995" });
            data.Add(new string[] { "部门2", "5003.22", "5103.22", "5303.22", "5703.22", "5503.22", "5903.22" });
            data.Add(new string[] { "部门3", "12943", "11943", "13943", "15943", "17943", "19943" });
            data.Add(new string[] { "部门4", "2800", "1800", "3111", "4200", "5800", "7800" });
            data.Add(new string[] { "部门5", "20132", "20132", "20132", "20132", "20132", "20132" });
            data.Add(new string[] { "部门6", "3435", "3435", "3435", "3435", "3435", "3435" });
            data.Add(new string[] { "部门7", "7890", "7190", "7390", "7590", "7790", "7990" });
            data.Add(new string[] { "部门8", "5789", "5189", "5389", "5589", "5489", "5989" });
            data.Add(new string[] { "部门9", "6453", "6153", "6353", "6553", "6753", "6953" });
            var r = new Root();
            r.data = data;
            r.tips = new Tips();
            r.tips.type = "green";
            r.tips.text = "月盈利目标完成为25日";
            return r;

        }

        private Root getDemoDataBMGXPH() {

            var data = new List<string[]>();
            data.Add(new string[] { "部门1", "300000", "0.30", "33000", "313000", "133000", "0.13", "33000", "33000", "33000" });
            data.Add(new string[] { "部门2", "250000", "0.25", "25300", "215000", "252000", "0.25", "25000", "43000", "25000" });
            data.Add(new string[] { "部门3", "200000", "0.25", "33000", "33000", "33000", "0.30", "33000", "53000", "33000" });
            data.Add(new string[] { "部门4", "180000", "0.18", "25000", "253000", "253000", "0.25", "25000", "73000", "23000" });
            data.Add(new string[] { "部门5", "150000", "0.15", "25000", "253000", "153000", "0.15", "25000", "63000", "33000" });
            data.Add(new string[] { "部门6", "220000", "0.22", "32000", "323000", "433000", "0.4.3", "33000", "41000", "34000" });
            data.Add(new string[] { "部门7", "270000", "0.27", "37000", "373000", "473000", "0.47", "37000", "32000", "27000" });
            data.Add(new string[] { "部门8", "340000", "0.34", "44000", "443000", "533000", "0.53", "44000", "88000", "44000" });
            var r = new Root();
            r.data = data;
            r.tips = new Tips();
            r.tips.type = "red";
            r.tips.text = "距当期盈利平衡点还差500万,";
            return r;

        }

        private Root getDemoDataCBFLSRB() {
            var data = new List<string[]>();
            data.Add(new string[] { "1月", "0.18", "0.63", "0.87", "0.41" });
            data.Add(new string[] { "2月", "0.28", "0.73", "0.57", "0.33" });
            data.Add(new string[] { "3月", "0.38", "0.83", "0.67", "0.44" });
            data.Add(new string[] { "4月", "0.33", "0.43", "0.77", "0.56" });
            data.Add(new string[] { "5月", "0.44", "0.53", "0.55", "0.38" });
            data.Add(new string[] { "6月", "0.35", "0.93", "0.66", "0.49" });
            data.Add(new string[] { "7月", "0.65", "0.67", "0.53", "0.61" });
            data.Add(new string[] { "8月", "0.78", "0.89", "0.48", "0.73" });
            data.Add(new string[] { "9月", "0.68", "0.34", "0.43", "0.82" });
            data.Add(new string[] { "10月", "0.58", "0.45", "0.52", "0.94" });
            data.Add(new string[] { "11月", "0.88", "0.67", "0.67", "0.71" });
            data.Add(new string[] { "12月", "0.63", "0.47", "0.78", "0.79" });
            var r = new Root();
            r.data = data;
            r.tips = new Tips();
            r.tips.type = "green";
            r.tips.text = "月盈利目标完成为25日";
            return r;

        }

        private Root getDemoDataLRZZFX() {
            var data = new List<string[]>();
            data.Add(new string[] { "当期", "0.15", "0.25", "0.10", "0.30", "0.35" });
            data.Add(new string[] { "上期", "0.15", "0.15", "0.7", "0.1", "0.1" });
            data.Add(new string[] { "同期", "0.5", "0.7", "0.15", "0.12", "0.15" });
            var r = new Root();
            r.data = data;
            r.tips = new Tips();
            r.tips.type = "red";
            r.tips.text = "月盈利目标完成为25日";
            return r;

        }

        private Root getDemoDataSRYKPHD() {
            var data = new List<string[]>();
            for (int i = 1; i < 13; i++) {
                string[] line = new string[6];
                line[0] = i.ToString() + "月";
                for (int j = 1; j < 6; j++) {
                    byte[] randomBytes = new byte[4];
                    new System.Security.Cryptography.RNGCryptoServiceProvider().GetBytes(randomBytes);
                    var value = (double)BitConverter.ToInt32(randomBytes, 0);
                    if (Math.Abs(value) > 10000) {
                        value = Math.Abs(value) / 100;
                    }
                    line[j] = value.ToString();
                }
                data.Add(line);
            }
            var settingTable = new SettingTable();
            settingTable.columnMaps.Add("jl", 0);
            settingTable.columnMaps.Add("sr", 1);
            settingTable.columnMaps.Add("cb", 2);
            settingTable.columnMaps.Add("bdfy", 3);
            settingTable.columnMaps.Add("gdfy", 4);
            settingTable.keyColumn = "jl";
            settingTable.rowData.Add(new string[] { "2210909", "12430909", "117978", "217978", "9884044" });
            var r = new Root();
            r.data = data;
            r.extraData = new Dictionary<string, SettingTable>();
            r.extraData.Add("formula", settingTable);
            r.tips = new Tips();
            r.tips.type = "red";
            r.tips.text = "距当期盈利平衡点还差500万,";
            return r;

        }

        private Root getDemoDataYKPHSJD() {
            //月份，完成时点，盈亏系数，0.00--1.00--1.60 
            var data = new List<string[]>();
            data.Add(new string[] { "1月", "1月10号", "1.00" });
            data.Add(new string[] { "2月", "2月23号", "1.00" });
            data.Add(new string[] { "3月", "3月24号", "1.00" });
            data.Add(new string[] { "4月", "4月29号", "1.00" });
            data.Add(new string[] { "5月", "未完成", "0.78" });
            data.Add(new string[] { "6月", "未完成", "0.83" });
            data.Add(new string[] { "7月", "7月30号", "1.05" });
            data.Add(new string[] { "8月", "8月23号", "1.20" });
            data.Add(new string[] { "9月", "9月19号", "1.50" });
            data.Add(new string[] { "10月", "10月17号", "1.80" });
            data.Add(new string[] { "11月", "11月24号", "1.20" });
            data.Add(new string[] { "12月", "12月25号", "1.30" });
            var r = new Root();
            r.data = data;
            r.tips = new Tips();
            r.tips.type = "green";
            r.tips.text = "月盈利目标完成为25日";
            return r;
        }
    }
}
