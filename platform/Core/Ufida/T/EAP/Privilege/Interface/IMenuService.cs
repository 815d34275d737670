/*
 * Declares menu reading and writing plus the permission menu tree: nodes found by title, added
 * under a parent and renamed, and links between nodes and menu codes, with a cache reset beside
 * them.
 */
using System.Collections.Generic;
using Ufida.T.EAP.Privilege.DTO;

namespace Ufida.T.EAP.Privilege.Interface
{
    /// <summary>菜单服务。</summary>
    public partial interface IMenuService
    {
        MenuDTO GetMenuNameByCode(string menuCode);
        void CreateWithoutFreshCache(MenuDTO menu);
        bool Update(MenuDTO menu);
        void Delete(string menuCode);
        void ResetMenuCache();
        string GetAuthMenuTreeID(string title);
        /// <summary>
        /// MenuService stores neither id nor numbId here; a caller gets the new node's id back
        /// through GetAuthMenuTreeID.
        /// </summary>
        bool AddAuthMenuTree(string id, string title, int numbId, string parentTreeId, bool isSystem);
        bool UpdateMenuTreeTitle(string menuTreeId, string title);
        bool AddAuthMenuTreeRelation(string menuTreeId, string menuCode, string title);
        void DelAuthMenuTreeRelation(string menuCode);
        List<MenuTreeRelationDTO> GetMenuTreeRelationByMenuCode(List<string> menuCodes);
    }
}
