/*
 * Reads and writes workflow node records and their per-node control flags through PersistUtil.
 * Values are concatenated into filter strings or raw SQL only after passing through EscapeSql. The
 * Set* methods flag nodes in every solution whose BizCode matches. The GetCurNode* methods find
 * the node of the active task for a business entity, then read either a flag column on eap_wfnode
 * or a "1" value in Eap_WfOptionSetting. SetWFNodesAuditControls writes the option rows that
 * GetCurNodeAuditControlVal later reads.
 */
using System.Collections.Generic;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.WF.DTO;

namespace Ufida.T.EAP.WF.BE
{
    public class WFNodeBE
    {
        public WFNode GetWFNode(object nodeID)
        {
            // GetDTOByID fills a fresh WFNode template, and the as-cast yields null if the result
            // is not a WFNode.
            return PersistUtil.GetDTOByID(new WFNode(), nodeID) as WFNode;
        }

        public IList<WFNode> GetWFNodes(object solutionID)
        {
            // ToString is called before EscapeSql, so a null solutionID throws here rather than
            // producing an empty filter.
            var sql = "SolutionID=N'" + EscapeSql(solutionID.ToString()) + "'";
            var list = PersistUtil.GetDTOList(new WFNode(), sql);
            IList<WFNode> ret = new List<WFNode>();
            // Copies the untyped result into a typed list, and the foreach cast throws if any item
            // is not a WFNode.
            foreach (WFNode item in list)
            {
                ret.Add(item);
            }

            return ret;
        }

        public string AddWFNode(WFNode node)
        {
            //判断MsgRuleID，空白则置空
            if (node.MsgRuleID != null && string.IsNullOrWhiteSpace(node.MsgRuleID.ToString()))
            {
                node.MsgRuleID = null;
            }
            PersistUtil.Save(node);
            // The ID is read after Save, so the caller receives whatever ID the node holds once it
            // is persisted.
            return node.ID.ToString();
        }

        public bool UpdateWFNode(WFNode node)
        {
            PersistUtil.Update(node);
            // The method returns true regardless of the outcome, so a failure can only reach the
            // caller as an exception thrown by Update.
            return true;
        }

        public bool SetWFNodesCreditControl(string bizCode)
        {
            var sb = new System.Text.StringBuilder();
            // This batch sets CreditControl=1 on nodes that route into a NodeType=2 node, or that
            // have CanFinal=1. Only solutions with this BizCode are touched, and the flag is never
            // cleared.
            sb.Append(" UPDATE eap_wfnode SET CreditControl=1 WHERE (id IN (SELECT CurNodeID FROM eap_wfroute ");
            sb.Append(" WHERE NextNodeID IN (SELECT id FROM eap_wfnode WHERE NodeType=2) ) OR CanFinal=1 ) ");
            sb.Append(" AND SolutionID IN (SELECT ID FROM eap_wfsolution WHERE BizCode=N'" + EscapeSql(bizCode) + "') ");
            return PersistUtil.ExecuteSql(sb.ToString());
        }

        //大于当前单据选择的最高价/小于当前单据选择的最低价/大于当前单据选择的委外加工价格审核授权控制
        public bool SetWFNodesAuditControl(string bizCode, string control)
        {
            string bizCd = string.Empty;
            // Maps the control name, compared case-insensitively, to the node column that gets
            // flagged. For example, "highestprice" maps to HighestPriceControl.
            if (control.ToLower() == "HighestPrice".ToLower())
            {
                bizCd = "HighestPriceControl";
            }
            if (control.ToLower() == "LowestPrice".ToLower())
            {
                bizCd = "LowestPriceControl";
            }
            if (control.ToLower() == "OutSourcePrice".ToLower())
            {
                bizCd = "OutSourcePriceControl";
            }
            var sb = new System.Text.StringBuilder();
            // The IF NOT EXISTS guard updates only when no node of the BizCode's solutions already
            // has the flag. Once any node has it, later calls change nothing.
            sb.Append(" IF(NOT EXISTS(SELECT 1 FROM eap_wfnode WHERE " + bizCd + "=1 AND SolutionID IN (SELECT ID FROM eap_wfsolution WHERE BizCode = N'" + EscapeSql(bizCode) + "'))) ");
            sb.Append(" BEGIN ");
            // The target nodes are the NextNodeID of routes leaving a NodeType=0 node.
            sb.Append(" UPDATE eap_wfnode SET " + bizCd + "=1 WHERE (id IN (SELECT NextNodeID FROM eap_wfroute ");
            sb.Append(" WHERE CurNodeID IN (SELECT id FROM eap_wfnode WHERE NodeType=0) ) ) ");
            sb.Append(" AND SolutionID IN (SELECT ID FROM eap_wfsolution WHERE BizCode=N'" + EscapeSql(bizCode) + "') ");
            sb.Append(" END ");
            return PersistUtil.ExecuteSql(sb.ToString());
        }

        //大于当前单据选择的最高价/小于当前单据选择的最低价/大于当前单据选择的委外加工价格审核授权控制
        public bool SetWFNodesAuditControls(string bizCode, string control)
        {
            var sb = new System.Text.StringBuilder();
            var sb1 = new System.Text.StringBuilder();
            // Uses the same node selection as SetWFNodesAuditControl, but loads the nodes as DTOs
            // so option rows can be written per node.
            sb1.Append(" (id IN (SELECT NextNodeID FROM eap_wfroute ");
            sb1.Append(" WHERE CurNodeID IN (SELECT id FROM eap_wfnode WHERE NodeType=0) ) ) ");
            sb1.Append(" AND SolutionID IN (SELECT ID FROM eap_wfsolution WHERE BizCode=N'" + EscapeSql(bizCode) + "') ");
            var nodeList = PersistUtil.GetDTOList(new WFNode(), sb1.ToString());
            foreach (WFNode item in nodeList)
            {
                // For each node this appends an IF/ELSE upsert that stores the control name as
                // [Name] with Data 1. All of these go to ExecuteSql in one batch, and an empty
                // node list sends an empty string.
                sb.Append(" IF NOT EXISTS(SELECT 1 FROM Eap_WfOptionSetting WHERE NodeId = " + item.ID?.ToString() + " AND [Name] = '" + EscapeSql(control) + "') ");
                sb.Append(" INSERT INTO Eap_WfOptionSetting(BizCode,NodeId, [Name], [Data]) VALUES('" + EscapeSql(bizCode) + "'," + item.ID?.ToString() + ", N'" + EscapeSql(control) + "', N'1') ");
                sb.Append(" ELSE");
                sb.Append(" UPDATE Eap_WfOptionSetting SET [Data] = '1' WHERE NodeId = " + item.ID?.ToString() + " AND [Name] = '" + EscapeSql(control) + "' ");
            }
            return PersistUtil.ExecuteSql(sb.ToString());
        }

        public bool GetCurNodeCreditControl(string bizCode, object entityId, string userId)
        {
            // Selects the node of an Active task matching both BizCode and EntityID. GetFirst
            // keeps only one node, even when several active tasks match.
            var sql = " id IN (SELECT NodeID FROM eap_wftask WHERE TaskStatus = " + (int)WFTaskStatus.Active + " AND BizCode = '" + EscapeSql(bizCode) + "' AND EntityID = N'" + EscapeSql(entityId) + "' ) ";
            var dto = PersistUtil.GetFirst(new WFNode(), sql) as WFNode;
            if (dto != null && dto.CreditControl) return true;
            return false;
        }

        public bool GetCurNodeAuditControl(string bizCode, string control, object entityId, string userId)
        {
            // Stays false when no node is found or the control name matches none of the three.
            bool bRet = false;
            var sql = " id IN (SELECT NodeID FROM eap_wftask WHERE TaskStatus = " + (int)WFTaskStatus.Active + " AND BizCode = '" + EscapeSql(bizCode) + "' AND EntityID = N'" + EscapeSql(entityId) + "' ) ";
            var dto = PersistUtil.GetFirst(new WFNode(), sql) as WFNode;
            if (dto != null)
            {
                if (control.ToLower() == "HighestPrice".ToLower())
                {
                    bRet = dto.HighestPriceControl;
                }

                if (control.ToLower() == "LowestPrice".ToLower())
                {
                    bRet = dto.LowestPriceControl;
                }

                if (control.ToLower() == "OutSourcePrice".ToLower())
                {
                    bRet = dto.OutSourcePriceControl;
                }
            }
            return bRet;
        }

        public bool GetCurNodeAuditControlVal(string bizCode, string control, object entityId, string userId)
        {
            // Reads the Data of the option row named by the control, for the node of an active
            // task on this entity.
            string sql = "select [data] from Eap_WfOptionSetting where [Name]='" + EscapeSql(control) + "' and nodeid in (SELECT NodeID FROM eap_wftask WHERE TaskStatus = " + (int)WFTaskStatus.Active + " AND BizCode = '" + EscapeSql(bizCode) + "' AND EntityID = N'" + EscapeSql(entityId) + "' ) ";
            var dt = PersistUtil.GetDataTable(sql);
            if (dt != null && dt.Rows.Count > 0)
            {
                // Only an exact "1" gives true. For example, null, blank, "0" or "1 " all return
                // false.
                if (dt.Rows[0][0] != null && !string.IsNullOrWhiteSpace(dt.Rows[0][0].ToString()))
                {
                    if (dt.Rows[0][0].ToString() == "1")
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        public bool DeleteWFNodes(object solutionID)
        {
            // Returns true whatever ExecuteSql reports.
            PersistUtil.ExecuteSql("Delete from eap_wfnode where SolutionID=N'" + EscapeSql(solutionID) + "'");
            return true;
        }

        public bool DeleteWFNode(object nodeID)
        {
            PersistUtil.ExecuteSql("delete from eap_wfnode where id='" + EscapeSql(nodeID) + "'");
            return true;
        }

        private static string EscapeSql(object value)
        {
            // Doubles single quotes, so O'Neil becomes O''Neil. A null value yields null, which
            // concatenates as an empty string.
            return value?.ToString().Replace("'", "''");
        }
    }
}
