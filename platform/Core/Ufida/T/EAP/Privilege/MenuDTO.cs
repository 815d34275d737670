/*
 * Adds menu fields to the DTO-namespace MenuDTO; MenuService reads and writes SupMenuID,
 * RequestUrl, Grade, EndGrade, ShowIndex and Visibility, and does not touch IsControl,
 * IsItemGroup, AccountType or MenuIn.
 */
namespace Ufida.T.EAP.Privilege
{
    /// <summary>菜单。</summary>
    public class MenuDTO : Ufida.T.EAP.Privilege.DTO.MenuDTO
    {
        public string SupMenuID { get; set; }
        public string RequestUrl { get; set; }
        public int Grade { get; set; }
        public bool EndGrade { get; set; }
        public int ShowIndex { get; set; }
        public bool Visibility { get; set; }
        public bool IsControl { get; set; }
        public bool IsItemGroup { get; set; }
        public int AccountType { get; set; }
        public int MenuIn { get; set; }
    }
}
