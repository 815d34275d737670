/*
 * Reads and writes menus in eap_menu, permission tree nodes in Eap_MenuTree and node-to-menu links
 * in Eap_MenuTreeRelation, each method taking a session from DBSessionFactory. Insert and update
 * share one parameter list whose names follow MenuColumns. A new tree node gets an inid path built
 * from its parent's inid and its own identity. Visibility changes take semicolon-separated codes
 * and can target another data source through ForEachCode. Nothing is cached, so ResetMenuCache is
 * empty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Privilege.Interface;

namespace Ufida.T.EAP.Privilege.Service
{
    /// <summary>
    /// 菜单（plainest form）: 账套库的 eap_menu（Code 菜单编码）；权限菜单树 Eap_MenuTree（id, title, parentID, inid: 上级的 inid_id）
    /// 与挂在树节点下的菜单 Eap_MenuTreeRelation（TreeID, MenuCode, Name；isSystem 1 的不显示，同 046 的 SQL）。
    /// 没有该编码的菜单时答一个空菜单（Name 为 null），没有该标题的树节点时答 ""。菜单不缓存：刷新缓存无事可做。
    /// </summary>
    public class MenuService : IMenuService
    {
        /// <summary>
        /// Shared by the select and the insert; the insert's value names and Parameters must list
        /// the same eight columns in the same order.
        /// </summary>
        private const string MenuColumns = "Code, Name, SupMenuID, RequestUrl, Grade, EndGrade, ShowIndex, Visibility";

        public MenuDTO GetMenuNameByCode(string menuCode)
        {
            MenuDTO menu = new MenuDTO();
            DataRow row = DBSessionFactory.getDBSession().findDataTable("select " + MenuColumns + " from eap_menu where Code=@Code", new SqlParameter("@Code", menuCode))
                .Rows.Cast<DataRow>().FirstOrDefault();
            if (row == null) return menu;
            // as string yields null for DBNull, so missing text columns stay null.
            menu.Code = row["Code"] as string;
            menu.Name = row["Name"] as string;
            menu.SupMenuID = row["SupMenuID"] as string;
            menu.RequestUrl = row["RequestUrl"] as string;
            // Null numeric columns read as 0, and the two flags are true only for a stored 1, so 2
            // reads as false.
            menu.Grade = Convert.ToInt32(row["Grade"] is DBNull ? 0 : row["Grade"]);
            menu.EndGrade = Convert.ToInt32(row["EndGrade"] is DBNull ? 0 : row["EndGrade"]) == 1;
            menu.ShowIndex = Convert.ToInt32(row["ShowIndex"] is DBNull ? 0 : row["ShowIndex"]);
            menu.Visibility = Convert.ToInt32(row["Visibility"] is DBNull ? 0 : row["Visibility"]) == 1;
            return menu;
        }

        public void CreateWithoutFreshCache(MenuDTO menu)
        {
            // String fields must be non-null: a parameter holding null instead of DBNull is
            // reported as not supplied.
            DBSessionFactory.getDBSession().executeNonQuery("insert into eap_menu (" + MenuColumns + ") values (@Code, @Name, @SupMenuID, @RequestUrl, @Grade, @EndGrade, @ShowIndex, @Visibility)", Parameters(menu));
        }

        public bool Update(MenuDTO menu)
        {
            // True only when a row with this Code changed; a missing code gives false and nothing
            // is inserted.
            return DBSessionFactory.getDBSession().executeNonQuery("update eap_menu set Name=@Name, SupMenuID=@SupMenuID, RequestUrl=@RequestUrl, Grade=@Grade, EndGrade=@EndGrade, ShowIndex=@ShowIndex, Visibility=@Visibility where Code=@Code",
                Parameters(menu)) > 0;
        }

        private static SqlParameter[] Parameters(MenuDTO menu)
        {
            // Flags become 1 or 0, the values GetMenuNameByCode reads back as true or false.
            return new[] { new SqlParameter("@Code", menu.Code), new SqlParameter("@Name", menu.Name), new SqlParameter("@SupMenuID", menu.SupMenuID), new SqlParameter("@RequestUrl", menu.RequestUrl),
                new SqlParameter("@Grade", menu.Grade), new SqlParameter("@EndGrade", menu.EndGrade ? 1 : 0), new SqlParameter("@ShowIndex", menu.ShowIndex), new SqlParameter("@Visibility", menu.Visibility ? 1 : 0) };
        }

        public void Delete(string menuCode)
        {
            // Only the eap_menu row goes; tree links are removed separately by
            // DelAuthMenuTreeRelation.
            DBSessionFactory.getDBSession().executeNonQuery("delete from eap_menu where Code=@Code", new SqlParameter("@Code", menuCode));
        }

        public void ResetMenuCache()
        {
        }

        public string GetAuthMenuTreeID(string title)
        {
            // Several nodes may share a title; ordering by id makes the smallest id come first.
            object id = DBSessionFactory.getDBSession().findValue("select id from Eap_MenuTree where title=@title order by id", new SqlParameter("@title", title));
            // No row or a null id gives an empty string.
            return id == null || id is DBNull ? string.Empty : id.ToString();
        }

        /// <summary>新节点的 id 由表给出（调用方随后按标题再取）；id、numbId 不存</summary>
        public bool AddAuthMenuTree(string id, string title, int numbId, string parentTreeId, bool isSystem)
        {
            DBSession db = DBSessionFactory.getDBSession();
            // The parent's inid is read before the insert, since the new node's path is built from
            // it.
            object parentInId = db.findValue("select inid from Eap_MenuTree where id=@parentID", new SqlParameter("@parentID", parentTreeId));
            // Insert and select @@identity run as one batch so the new id returns with the insert.
            object newId = db.executeScalar("insert into Eap_MenuTree (title, parentID, isSystem) values (@title, @parentID, @isSystem); select @@identity",
                new SqlParameter("@title", title), new SqlParameter("@parentID", parentTreeId), new SqlParameter("@isSystem", isSystem ? 1 : 0));
            // inid is the parent path, '_' and the new id: parent inid '1_4' and new id 9 give
            // '1_4_9'. A missing parent, or one whose inid is not a string, falls back to
            // parentTreeId, so parent '4' gives '4_9'.
            db.executeNonQuery("update Eap_MenuTree set inid=@inid where id=@id", new SqlParameter("@inid", (parentInId as string ?? parentTreeId) + "_" + newId), new SqlParameter("@id", newId));
            // Returns true without checking what the statements changed.
            return true;
        }

        public bool UpdateMenuTreeTitle(string menuTreeId, string title)
        {
            DBSessionFactory.getDBSession().executeNonQuery("update Eap_MenuTree set title=@title where id=@id", new SqlParameter("@title", title), new SqlParameter("@id", menuTreeId));
            // Returns true even when no node has that id.
            return true;
        }

        public bool AddAuthMenuTreeRelation(string menuTreeId, string menuCode, string title)
        {
            // New links get isSystem 0 and are therefore shown; SetMenuTreeRelationVisibility
            // changes that column later.
            DBSessionFactory.getDBSession().executeNonQuery("insert into Eap_MenuTreeRelation (TreeID, MenuCode, Name, isSystem) values (@TreeID, @MenuCode, @Name, 0)",
                new SqlParameter("@TreeID", menuTreeId), new SqlParameter("@MenuCode", menuCode), new SqlParameter("@Name", title));
            return true;
        }

        public void DelAuthMenuTreeRelation(string menuCode)
        {
            // Removes the menu's links under every tree node.
            DBSessionFactory.getDBSession().executeNonQuery("delete from Eap_MenuTreeRelation where MenuCode=@MenuCode", new SqlParameter("@MenuCode", menuCode));
        }

        public List<DTO.MenuTreeRelationDTO> GetMenuTreeRelationByMenuCode(List<string> menuCodes)
        {
            DBSession db = DBSessionFactory.getDBSession();
            // Runs one query per menu code and yields one DTO per matching link row, so codes with
            // 2 and 1 links give 3 items.
            return menuCodes.SelectMany(c => db.findDataTable("select TreeID from Eap_MenuTreeRelation where MenuCode=@MenuCode", new SqlParameter("@MenuCode", c)).Rows.Cast<DataRow>())
                .Select(r => new DTO.MenuTreeRelationDTO()).ToList();
        }

        /// <summary>menuCodes: 以分号隔开的菜单编码；dsName 为空指当前用户的账套</summary>
        public void SetMenuVisibility(string dsName, string menuCodes, bool visibility)
        {
            // Visible is stored as 1, hidden as 0.
            ForEachCode(dsName, menuCodes, "update eap_menu set Visibility=@value where Code=@code", visibility ? 1 : 0);
        }

        public void SetMenuVisibility(string menuCodes, bool visibility)
        {
            // A null dsName sends the update to the default session.
            SetMenuVisibility(null, menuCodes, visibility);
        }

        public void SetMenuTreeRelationVisibility(string dsName, string menuCodes, bool visibility)
        {
            // The value is inverted: visible writes isSystem 0 and hidden writes 1.
            ForEachCode(dsName, menuCodes, "update Eap_MenuTreeRelation set isSystem=@value where MenuCode=@code", visibility ? 0 : 1);
        }

        private static void ForEachCode(string dsName, string menuCodes, string sql, int value)
        {
            // A non-empty dsName opens a session on that named data source instead of the default.
            DBSession db = string.IsNullOrEmpty(dsName) ? DBSessionFactory.getDBSession() : DBSessionFactory.getDBSession(dsName);
            // menuCodes must not be null; Split keeps empty pieces, so 'A;;B;' runs four updates,
            // two of them with an empty code.
            foreach (string code in menuCodes.Split(';'))
                db.executeNonQuery(sql, new SqlParameter("@value", value), new SqlParameter("@code", code));
        }
    }
}
