/*
 * Holds account-service replies about users and organizations. CiaDefaultOrgObj is the
 * default-organization result, and CiaUserInfoObj is a user profile that nests OrgListInfoObj,
 * which lists OrgListObj entries beside an appDefaultOrgId. No JsonProperty attributes are used,
 * so Json.NET matches keys to member names, ignoring case when reading. Nearly every value is
 * typed as string.
 */
using System.Collections.Generic;

namespace Ufida.T.Tool.Upgrade.HKJAPI.Models
{
    /// <summary>
    /// result is a bool here, while isExists is a string, so checks on isExists compare text.
    /// </summary>
    public class CiaDefaultOrgObj
    {
        public string orgId { get; set; }
        public string modifier { get; set; }
        public bool result { get; set; }
        public string createTime { get; set; }
        public string applicationKey { get; set; }
        public string userId { get; set; }
        public string isExists { get; set; }
        public string modifyTime { get; set; }
        public string creator { get; set; }
    }

    public class CiaUserInfoObj
    {
        /// <summary>
        /// orgListInfo and OrgListInfoObj.orgList are public fields rather than properties;
        /// Json.NET still reads and writes public fields, so they bind the same way.
        /// </summary>
        public OrgListInfoObj orgListInfo;
        public string orgType { get; set; }
        public string orgFullName { get; set; }
        public string remark { get; set; }
        public string userType { get; set; }
        public string loginAccount { get; set; }
        public string workEmail { get; set; }
        public string orgId { get; set; }
        public string username { get; set; }
        public string nickName { get; set; }
        public string zipCode { get; set; }
        public string userId { get; set; }
        public string modifyTime { get; set; }
        public string mobileBinding { get; set; }
        public string signature { get; set; }
        /// <summary>
        /// Both headPictrue and headPicture are declared; each binds only its own key, so a reply
        /// may fill either one.
        /// </summary>
        public string headPictrue { get; set; }
        public string fax { get; set; }
        public string msn { get; set; }
        public string isPartnerUser { get; set; }
        public string hobby { get; set; }
        public string graduateSchool { get; set; }
        public string orgLanmeriaId { get; set; }
        public string graduationYear { get; set; }
        public string companyName { get; set; }
        public string defaultOrganization { get; set; }
        public string userLanmeriaId { get; set; }
        public string email { get; set; }
        public string jointime { get; set; }
        public string emailBinding { get; set; }
        public string receiveAddress { get; set; }
        public string mobile { get; set; }
        public string weibo { get; set; }
        public string position { get; set; }
        /// <summary>
        /// result is a string in this class, unlike the bool result of CiaDefaultOrgObj.
        /// </summary>
        public string result { get; set; }
        public string birthday { get; set; }
        public string createTime { get; set; }
        public string sex { get; set; }
        public string headPicture { get; set; }
        public string education { get; set; }
        public string weixin { get; set; }
        public string name { get; set; }
        public string qq { get; set; }
        public string major { get; set; }
        public string isIsvUser { get; set; }
        public string idCard { get; set; }
        public string website { get; set; }
        public string origin { get; set; }
    }

    public class OrgListInfoObj
    {
        public List<OrgListObj> orgList;
        /// <summary>
        /// appDefaultOrgId is kept next to the list; nothing here checks that it matches an orgId
        /// in orgList.
        /// </summary>
        public string appDefaultOrgId { get; set; }
    }

    /// <summary>
    /// One organization entry; flags such as isInitial, emailBinding and mobileBinding are strings
    /// like the rest of its members.
    /// </summary>
    public class OrgListObj
    {
        public string orgType { get; set; }
        public string orgFullName { get; set; }
        public string phone { get; set; }
        public string fax { get; set; }
        public string website { get; set; }
        public string isInitial { get; set; }
        public string orgLanmeriaId { get; set; }
        public string orgName { get; set; }
        public string legalPerson { get; set; }
        public string orgId { get; set; }
        public string enterpriseType { get; set; }
        public string email { get; set; }
        public string address { get; set; }
        public string employeeNum { get; set; }
        public string orgLogo { get; set; }
        public string emailBinding { get; set; }

        /// <summary>
        /// 业务账套编号
        /// </summary>
        public string orgAccount { get; set; }
        public string industry { get; set; }
        public string joinOrgTime { get; set; }
        public string orgDomain { get; set; }
        public string mobileBinding { get; set; }
        public string mobile { get; set; }
    }
}
