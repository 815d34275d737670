/*
 * Reads, saves and deletes workflow route records through PersistUtil, building where-clauses and
 * SQL text from caller values whose single quotes EscapeSqlLiteral doubles. ModifyUser is apart
 * from the route methods: when a user's code changes, it rewrites saved Maker search conditions
 * used by routes. The class keeps no state.
 */
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.WF.DTO;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace Ufida.T.EAP.WF.BE
{
    public class WFRouteBE
    {
        /// <summary>
        /// Copies the PersistUtil result into a new list, so callers get an empty list rather than
        /// null when no route matches.
        /// </summary>
        public IList<WFRoute> GetWFRoutes(object solutionID)
        {
            IList<WFRoute> list = new List<WFRoute>();
            // An ID such as O'Neil becomes O''Neil, giving SolutionID=N'O''Neil'.
            IList dtoList = PersistUtil.GetDTOList(new WFRoute(), "SolutionID=N'" + EscapeSqlLiteral(solutionID) + "'");

            if (dtoList != null && dtoList.Count > 0)
            {
                foreach (WFRoute route in dtoList)
                {
                    list.Add(route);
                }
            }
            return list;
        }

        public WFRoute GetWFRoute(object routeID)
        {
            Ufida.T.EAP.Domains.DTO dto = PersistUtil.GetDTOByID(new WFRoute(), routeID);

            // The as cast yields null when dto is null or is not a WFRoute.
            WFRoute route = dto as WFRoute;

            return route;
        }

        public bool AddWFRoute(WFRoute route)
        {
            PersistUtil.Save(route);
            return true;
        }

        public bool UpdateWFRoute(WFRoute route)
        {
            PersistUtil.Update(route);
            return true;
        }

        public bool DeleteWFRoutes(object solutionID)
        {
            // Removes every route of the solution in one statement and returns true whether or not
            // any row matched.
            PersistUtil.ExecuteSql("delete from eap_wfroute where solutionID=N'" + EscapeSqlLiteral(solutionID) + "'");
            return true;
        }

        public bool DeleteWFRoute(object routeID)
        {
            PersistUtil.ExecuteSql("delete from eap_wfroute where id='" + EscapeSqlLiteral(routeID) + "'");
            return true;
        }
        public void ModifyUser(Ufida.T.EAP.Domains.DTO userDTO)
        {
            // The previous user DTO must be attached as the dynamic field olduserdto; without it
            // nothing is changed.
            Ufida.T.EAP.Domains.DTO olduserDTO = userDTO.GetDynamicFieldValue("olduserdto") as Ufida.T.EAP.Domains.DTO;
            if (olduserDTO == null)
            {
                return;
            }
            string newname = userDTO.Code;
            string oldname = olduserDTO.Code;
            if (newname != oldname)
            {

                // Only items on Maker fields of SearchStyle 3 plans used as condition plans by
                // routes with a current node are changed, with value and text both set to the new
                // code.
                string sqlText = @"update EAP_SearchPlanItem_Ext set BeginValue=@newName, BeginText=@newName
where id in (
select EAP_SearchPlanItem_Ext.id from EAP_SearchPlanItem_Ext
INNER JOIN eap_wfroute ON EAP_SearchPlanItem_Ext.planid = eap_wfroute.ConditionPlanID AND eap_wfroute.CurNodeID IS NOT null
INNER JOIN EAP_SearchItem_Ext ON EAP_SearchPlanItem_Ext.SearchItemId = EAP_SearchItem_Ext.id AND(EAP_SearchItem_Ext.FieldName LIKE '%.Maker' OR EAP_SearchItem_Ext.FieldName = 'Maker')
INNER JOIN EAP_SearchPlanInfo_Ext ON EAP_SearchPlanItem_Ext.planid = EAP_SearchPlanInfo_Ext.id AND EAP_SearchPlanInfo_Ext.SearchStyle = 3
where BeginValue=@oldName or BeginText=@oldName )";
                var session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
                var paras = new List<IDataParameter>();
                paras.Add(new SqlParameter("oldName", oldname));
                paras.Add(new SqlParameter("newName", newname));
                session.executeNonQuery(sqlText, paras.ToArray());
            }
        }

        /// <summary>
        /// Doubles each single quote so the value fits inside a quoted SQL literal; null in gives
        /// null out.
        /// </summary>
        private static string EscapeSqlLiteral(object value)
        {
            if (value == null)
            {
                return null;
            }
            string text = value.ToString();
            return text == null ? null : text.Replace("'", "''");
        }
    }
}
