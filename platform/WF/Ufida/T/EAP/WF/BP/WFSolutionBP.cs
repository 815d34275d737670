/*
 * Loads, inserts and rebuilds an approval solution together with its child rows: nodes and routes
 * keyed by the solution ID, and performers keyed by the node ID. Each child row goes through its
 * own BE object, created fresh for every call. Reads assemble the tree from the top down, writes
 * stamp the parent IDs into the children before inserting them, and an update deletes the whole
 * tree and inserts it again through AddWFSolution. SerializeUtil turns the same tree into the
 * designer's XML and back. The remaining methods pass node settings through to WFNodeBE or read
 * the voucher type's price-control flags.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.QueryExt.Interface;
using Ufida.T.EAP.WF.BE;
using Ufida.T.EAP.WF.DTO;

namespace Ufida.T.EAP.WF.BP
{
    /// <summary>审批方案：方案与其节点、审批人、路线一起存取（节点、路线的 ID 由设计器的 XML 给出）</summary>
    public class WFSolutionBP : WFSolutionBE
    {
        /// <summary>
        /// Returns null when no solution exists for bizCode; otherwise it fills WFNodes, each
        /// node's Performers and WFRoutes with materialised lists, costing one performer query per
        /// node.
        /// </summary>
        public new WFSolution GetWFSolutionByBizCode(object bizCode)
        {
            WFSolution solution = base.GetWFSolutionByBizCode(bizCode);
            if (solution == null) return null;
            solution.WFNodes = new WFNodeBE().GetWFNodes(solution.ID).ToList();
            foreach (WFNode node in solution.WFNodes) node.Performers = new WFPerformerBE().GetWFPerformers(node.ID).ToList();
            solution.WFRoutes = new WFRouteBE().GetWFRoutes(solution.ID).ToList();
            return solution;
        }

        public new bool AddWFSolution(WFSolution solution)
        {
            // An ID that is already set is kept, and that is what lets UpdateWFSolution re-insert
            // a solution under its old ID; only a null ID gets a new GUID string. Node and route
            // IDs are not generated here, so they must arrive already filled in.
            if (solution.ID == null) solution.ID = Guid.NewGuid().ToString();
            base.AddWFSolution(solution);
            foreach (WFNode node in solution.WFNodes)
            {
                node.SolutionID = solution.ID;
                new WFNodeBE().AddWFNode(node);
                foreach (WFPerformer performer in node.Performers)
                {
                    // Performers take their node's ID, so each node's ID must be set before its
                    // performers are inserted.
                    performer.NodeID = node.ID;
                    new WFPerformerBE().AddWFPerformer(performer);
                }
            }
            foreach (WFRoute route in solution.WFRoutes)
            {
                route.SolutionID = solution.ID;
                new WFRouteBE().AddWFRoute(route);
            }
            // The return values of the BE insert calls are not used; the method returns true
            // unless one of those calls throws.
            return true;
        }

        /// <summary>更新方案：节点、审批人、路线按新方案重建</summary>
        public new bool UpdateWFSolution(WFSolution solution)
        {
            // The row written here is deleted again below and then re-inserted by AddWFSolution
            // under the same ID, because solution.ID is already set.
            base.UpdateWFSolution(solution);
            // Performers are found through the nodes still stored, so they must be deleted before
            // DeleteWFNodes removes those nodes. Because the loop reads the stored nodes and not
            // solution.WFNodes, performers of nodes left out of the new version are removed too.
            foreach (WFNode node in new WFNodeBE().GetWFNodes(solution.ID)) new WFPerformerBE().DeleteWFPerformers(node.ID);
            new WFNodeBE().DeleteWFNodes(solution.ID);
            new WFRouteBE().DeleteWFRoutes(solution.ID);
            base.DeleteWFSolution(solution.ID);
            // Re-inserts the solution, nodes, performers and routes from the passed object, taking
            // node and route IDs as given.
            AddWFSolution(solution);
            return true;
        }

        /// <summary>方案不缓存，无须清除</summary>
        public void RemoveWFSolutionCache(string bizCode)
        {
        }

        /// <summary>其他审批人的配置：此处没有配置</summary>
        public static List<WFOtherAuditor> GetWFOtherAuditorConfigs()
        {
            return new List<WFOtherAuditor>();
        }

        /// <summary>
        /// Each of these passes straight to a fresh WFNodeBE, so nothing is held between calls.
        /// </summary>
        public WFNode GetWFNode(object nodeID) { return new WFNodeBE().GetWFNode(nodeID); }
        public bool UpdateWFNode(WFNode node) { return new WFNodeBE().UpdateWFNode(node); }
        public bool SetWFNodesCreditControl(string bizCode) { return new WFNodeBE().SetWFNodesCreditControl(bizCode); }
        public bool SetWFNodesAuditControls(string bizCode, string control) { return new WFNodeBE().SetWFNodesAuditControls(bizCode, control); }
        public bool GetCurNodeCreditControl(string bizCode, object entityId, string userId) { return new WFNodeBE().GetCurNodeCreditControl(bizCode, entityId, userId); }
        public bool GetCurNodeAuditControl(string bizCode, string control, object entityId, string userId) { return new WFNodeBE().GetCurNodeAuditControl(bizCode, control, entityId, userId); }

        /// <summary>单据类型开启的价格控制（SM_VoucherType 的 IsHighestPriceControl 等）</summary>
        public List<string> GetWFConfigList(string bizCode)
        {
            // Only the first row is read, and an empty table gives an empty list. A flag counts as
            // on only when it is not DBNull and is true: for example, IsLowestPriceControl = true
            // with the other two false or null gives ["LowestPrice"].
            DataTable dt = VoucherUtilBE.GetVoucherMoudleAndCode(bizCode);
            List<string> list = new List<string>();
            if (dt.Rows.Count == 0) return list;
            foreach (string control in new[] { "HighestPrice", "LowestPrice", "OutSourcePrice" })
                if (dt.Rows[0]["Is" + control + "Control"] != DBNull.Value && Convert.ToBoolean(dt.Rows[0]["Is" + control + "Control"])) list.Add(control);
            return list;
        }

        public bool IsWFAuditContol(string bizCode, string control)
        {
            // control must be exactly "HighestPrice", "LowestPrice" or "OutSourcePrice", and the
            // comparison is case-sensitive.
            return GetWFConfigList(bizCode).Contains(control);
        }
    }

    /// <summary>方案与设计器之间的 XML：&lt;WFSolution&gt;&lt;Node&gt;&lt;Performer/&gt;&lt;/Node&gt;&lt;Route/&gt;&lt;/WFSolution&gt;</summary>
    public static class SerializeUtil
    {
        public static string Serialize(WFSolution s)
        {
            // Null strings become empty attributes, and a null DepartmentId is written as an empty
            // attribute. The solution's own ID is not written, so a deserialized solution has no
            // ID until AddWFSolution assigns one.
            return new XElement("WFSolution", new XAttribute("BizCode", s.BizCode ?? ""), new XAttribute("Title", s.Title ?? ""),
                s.WFNodes.Select(n => new XElement("Node", new XAttribute("ID", n.ID), new XAttribute("Title", n.Title ?? ""), new XAttribute("NodeType", n.NodeType), new XAttribute("MsgRuleID", n.MsgRuleID ?? ""), new XAttribute("MailRuleID", n.MailRuleID ?? ""),
                    n.Performers.Select(p => new XElement("Performer", new XAttribute("PerformerType", p.PerformerType), new XAttribute("PerformerValue", p.PerformerValue ?? ""), new XAttribute("DepartmentId", p.DepartmentId.ToString()))))),
                s.WFRoutes.Select(r => new XElement("Route", new XAttribute("ID", r.ID), new XAttribute("CurNodeID", r.CurNodeID), new XAttribute("NextNodeID", r.NextNodeID), new XAttribute("ConditionPlanID", r.ConditionPlanID ?? "")))).ToString();
        }

        /// <summary>
        /// Declared as object but returns a WFSolution. Empty strings read back as empty strings,
        /// except ConditionPlanID, which becomes null. NodeType and PerformerType must be present,
        /// because the int casts throw on a missing attribute. An empty DepartmentId becomes 0 for
        /// a User performer and null for any other type, so a user performer written with a null
        /// department reads back with 0.
        /// </summary>
        public static object DeSerialize(string xml)
        {
            XElement e = XElement.Parse(xml);
            return new WFSolution
            {
                BizCode = (string)e.Attribute("BizCode"),
                Title = (string)e.Attribute("Title"),
                WFNodes = e.Elements("Node").Select(n => new WFNode
                {
                    ID = (string)n.Attribute("ID"), Title = (string)n.Attribute("Title"), NodeType = (int)n.Attribute("NodeType"), MsgRuleID = (string)n.Attribute("MsgRuleID"), MailRuleID = (string)n.Attribute("MailRuleID"),
                    Performers = n.Elements("Performer").Select(p => new WFPerformer
                    {
                        PerformerType = (int)p.Attribute("PerformerType"), PerformerValue = (string)p.Attribute("PerformerValue"),
                        DepartmentId = string.IsNullOrEmpty((string)p.Attribute("DepartmentId")) ? ((int)p.Attribute("PerformerType") == (int)WFPerformerType.User ? 0 : null) : (int)p.Attribute("DepartmentId")
                    }).ToList()
                }).ToList(),
                WFRoutes = e.Elements("Route").Select(r => new WFRoute
                {
                    ID = (string)r.Attribute("ID"), CurNodeID = (string)r.Attribute("CurNodeID"), NextNodeID = (string)r.Attribute("NextNodeID"),
                    ConditionPlanID = string.IsNullOrEmpty((string)r.Attribute("ConditionPlanID")) ? null : (string)r.Attribute("ConditionPlanID")
                }).ToList()
            };
        }

        /// <summary>新方案：开始 → 结束</summary>
        public static string GetDefaultSolutionXML(string bizCode)
        {
            // Title stays null and is written as an empty attribute; the two nodes and the route
            // carry the fixed IDs start, end and route1.
            return Serialize(new WFSolution
            {
                BizCode = bizCode,
                WFNodes = new List<WFNode> { new WFNode { ID = "start", Title = "开始", NodeType = (int)WFNodeType.Start }, new WFNode { ID = "end", Title = "结束", NodeType = (int)WFNodeType.End } },
                WFRoutes = new List<WFRoute> { new WFRoute { ID = "route1", CurNodeID = "start", NextNodeID = "end" } }
            });
        }

        /// <summary>路线条件（查询方案）的文字：方案名称</summary>
        public static string GetConditionDescription(string planID)
        {
            // A null or empty planID returns the empty string without calling the search service,
            // and a plan the service does not find also gives the empty string.
            SearchPlanInfo plan = string.IsNullOrEmpty(planID) ? null : ServiceFactory.getService<ISearchService>().GetSearchPlanInfoByID(planID);
            return plan == null ? string.Empty : plan.Name;
        }
    }
}
