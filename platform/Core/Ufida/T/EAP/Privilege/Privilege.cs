/*
 * Declares the eap_user DTO and the privilege service contracts: user lookup, held row
 * permissions, operation permissions and field permissions. HoldRowAuthService implements both
 * parts of the partial IHoldRowAuthService, answering most questions with SQL text built from the
 * rows stored for a user.
 */
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.Privilege.DTO
{
    /// <summary>用户（EAP_User）</summary>
    [Serializable, Ufida.T.EAP.Domains.Table("eap_user")]
    public partial class UserDTO : Ufida.T.EAP.Domains.DTO
    {
        public Ufida.T.AA.DTO.MarketingOrganDTO MarketingOrgan { get; set; }
        public string CloudUserId { get; set; }
        public string PersonName { get; set; }
        public string PersionName { get; set; }
        public string Mobile { get; set; }
        public string Email { get; set; }
        public object IdPerson { get; set; }
        public Ufida.T.AA.DTO.PersonDTO Person { get; set; }
        public object IdMarketingOrgan { get; set; }
        public string Password { get; set; }
        public bool IsAdmin { get; set; }
        public Guid PersionId { get; set; }
        public Ufida.T.AA.DTO.MarketingOrganDTO MarketingOrganDTO { get; set; }
    }
}

namespace Ufida.T.EAP.Privilege.Interface
{
    using Ufida.T.EAP.Privilege.DTO;

    public interface IUserService
    {
        UserDTO FindById(object id);
        IList<UserDTO> FindList(string where);
        IList<UserDTO> FindListWithPersonInfo(string where);
        /// <summary>
        /// Returns the UserDTO of the Ufida.T.EAP.Privilege namespace, a different type from the
        /// eap_user UserDTO declared above.
        /// </summary>
        Ufida.T.EAP.Privilege.UserDTO GetCurrentUser();
    }

    public partial interface IHoldRowAuthService
    {
        bool IsHasDocUnAuditByMaker(string userId);
        bool IsHasVoucherUnAuditByMaker(string userId);
        /// <summary>
        /// HoldRowAuthService answers for the current user, listing each fully held archive id as
        /// 'id:1' and leaving the others out.
        /// </summary>
        IList<string> GetArchivesIsAllAuth(string[] archivesIDs);
        /// <summary>
        /// In HoldRowAuthService the answer is either ' 1=1' for an uncontrolled user or a select
        /// of the held RowObjectId values, so callers receive two different shapes of SQL.
        /// </summary>
        string GetRowAuthSqlByName(string userID, string archivesName);
        string GetRowAuth(string userID, string archivesID);
        /// <summary>
        /// Each entry is 'DTOName:field'; controlled entries become 'field in (...)' joined with '
        /// and ', and the result is an empty string when no entry is controlled.
        /// </summary>
        string GetDataAuth(string userID, IList<string> fields);
        string GetRowAuthString(string userId, string archivesId);
        /// <summary>
        /// True when the user is uncontrolled for the DTO name or the id is among the held rows.
        /// </summary>
        bool IsHasRowObjectAuth(string userId, string dtoName, object dtoId);
        /// <summary>
        /// The query field name is matched against the ArchivesID column, not DTOName.
        /// </summary>
        bool IsHasDetailRowAuth(string userId, string queryFieldName, object id);
    }

    /// <summary>功能权限</summary>
    public interface IOperationAuthService
    {
        bool IsHasAuth(string userId, string businessCode, string operationName);
        Ufida.T.EAP.Data.UFTable GetFunctionPrivilegeByMenuCode(string menuCode);
        List<string> GetOperationCodes(string menuCode);
    }

    /// <summary>字段权限</summary>
    public interface IFieldAuthService
    {
        List<string> GetFieldAuth(string userId, string businessCode);
    }
}
