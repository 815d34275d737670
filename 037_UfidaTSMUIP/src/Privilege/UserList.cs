/*
 * Serves a user list screen: a side tree built from user-group rows, and a paged grid of the users
 * in the selected group. Tree calls (GetData, and Delete with a node value) go straight to
 * IUserListService. Grid queries go through AjaxClickEvent or InitAjaxProcess and then FindPage,
 * which adds the actorType=0 filter. The node value "root" stands for everything: grid queries
 * drop the group filter for it, and tree deletion ignores it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.BAP.Web;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Aop;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Web.BaseInfo.List;
using Ufida.T.EAP.WebController;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.BAP.Web.Base;
using Ufida.T.BAP.Web.Base.Attribute;

namespace Ufida.T.SM.UIP.Privilege
{
    [ClientObject("Ufida.T.SM.Client.UserList")]
    public class UserList : BaseInfoListController<IUserListService,UserDTO>, ITree
    {
        public string AddUrl
        {
            get
            {
                string actionType = string.Empty;
                actionType = "Add";
                return "SM/Privilege/GroupCard.aspx?Action=" + actionType;
            }
        }



        /// <summary>
        /// Builds the grid query for a clicked node. For Id "g1", after FindPage adds its prefix,
        /// the query is "(actorType=0) and UserDTO.id in (select userid from EAP_UserGroupRelation
        /// where groupid='g1') and issystem=0  order by UserDTO.Code asc". Single quotes in the id
        /// are doubled so the id stays inside the string literal.
        /// </summary>
        public AjaxAction.ResponseData AjaxClickEvent(Dictionary<string, object> data)
        {
            string Id = data["Id"].ToString();
            string where = Id == "root" ? "1=1" : "UserDTO.id in (select userid from EAP_UserGroupRelation where groupid='" + Id.Replace("'", "''") + "')";
            where += " and issystem=0 ";
            
            string selectFields = ColumnSetHelp.GetSelectFieldsByColumnSet("UserDTO", "UserDTOList", BusinessCode);
            string orderBy = string.Empty;
            orderBy = " order by UserDTO.Code asc";
            where += orderBy;
            // data must hold PageIndex and PageSize; a missing key throws from the dictionary
            // indexer before any query runs.
            PageIndex = Convert.ToInt32(data["PageIndex"]);
            PageSize = Convert.ToInt32(data["PageSize"]);
            UpdatePageSize();
            UFTable FatherTable = FindPage(selectFields, where);
            return new AjaxAction.ResponseData() { Data = FatherTable };
        }


        /// <summary>
        /// Deletes the row behind a tree node through the service directly, so unlike
        /// Delete(UserDTO) it does not call VoucherHelper.Refresh; the root node is never deleted.
        /// </summary>
        public void Delete(object value, int level)
        {
            if(value.ToString()=="root")
            {
                return;
            }
            IUserListService service =  ServiceFactory.getService<IUserListService>();
            var dto = service.FindById(value);
            service.Delete(dto);
            
        }

        public string FunctionCode
        {
            get { return "SYS05"; }
        }

        /// <summary>
        /// For root it lists every actorType 1 row, and for any other value the rows whose Code
        /// equals that value. Each row becomes a leaf node with the text "Code Name" and its ID as
        /// the value. A null or empty table gives an empty list.
        /// </summary>
        public System.Collections.Generic.IList<TreeNodeInfo> GetData(object value, int level)
        {
            IUserListService service = ServiceFactory.getService<IUserListService>();

            string where = string.Empty;
            if (value.ToString().Equals("root", StringComparison.CurrentCultureIgnoreCase))
            {
                where = "UserDTO.actorType = 1 ";
            }
            else
            {
                where = "UserDTO.Code =  '" + value.ToString().Replace("'", "''") + "'";
            }
            where += " and issystem=0 ";
            UFTable table = service.FindTable("ID,Name,Code", where);

            IList<TreeNodeInfo> lst = new List<TreeNodeInfo>();
            TreeNodeInfo nodeInfo = null;
            if (table != null && table.Count > 0)
            {
                for (int inx = 0; inx < table.Count; inx++)
                {
                    nodeInfo = new TreeNodeInfo();
                    nodeInfo.IsLeaf = true;
                    nodeInfo.Text = string.Format("{0} {1}", table[inx]["Code"], table[inx]["Name"]);
                    nodeInfo.Value = table[inx]["ID"].ToString();
                    lst.Add(nodeInfo);
                }
            }
            return lst;
        }

        public string RootName
        {
            get { return GetGlobalResourceObject("Privilege", "UserGroup").ToString(); }
        }
        /// <summary>
        /// Tree visibility follows the account's HasInventoryClassified flag.
        /// </summary>
        public bool Visible
        {
            get
            {
                return AccountInfo.HasInventoryClassified;
            }
        }
        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            AddJsFile("BaseInfo/Js/UserList.js");
        }


        /// <summary>
        /// Runs VoucherHelper.Refresh after the base delete.
        /// </summary>
        public override void Delete(UserDTO dto)
        {
            base.Delete(dto);
            VoucherHelper.Refresh();
        }

        /// <summary>
        /// Every paged query is limited to actorType 0 rows. The caller's text comes after "and",
        /// so it must start with a condition; it may end with an order by clause.
        /// </summary>
        public override UFTable FindPage(string selectedFields, string whereOql)
        {
            whereOql = "(actorType=0) and " + whereOql;
            return base.FindPage(selectedFields, whereOql);
        }

        protected override void InitSearchSql()
        {
            SearchSql = "UserDTO.ActorType =0";
        }
        /// <summary>
        /// A NodeValue in the request replaces the default from InitSearchSql. Root keeps only
        /// actorType=0, and any other id limits the rows to users related to that group.
        /// </summary>
        protected override void InitAjaxProcess(Dictionary<string, object> data)
        {
            base.InitAjaxProcess(data);
            if (data.ContainsKey("NodeValue"))
            {
                string id = data["NodeValue"].ToString();
                if (id == "root")
                {
                    SearchSql = "actorType=0 ";
                }
                else
                {
                    SearchSql = "actorType=0 and id in (select userid from EAP_UserGroupRelation where groupid='" + id.Replace("'", "''") + "')";
                }
            }
        }
    }
}
