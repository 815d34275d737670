/*
 * Exposes AjaxPro methods that the message center page calls to look up users, persons, members
 * and message templates through platform services. Text arguments placed into SQL filter strings
 * go through EscapeSql, which doubles single quotes. Comma-separated ID lists go through
 * BuildIdList, which rewrites each ID as a quoted literal for an "id in (...)" filter. Several
 * single-record lookups return null for no match, and the person lookups by user name and by ID
 * also return null for a disabled person.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AjaxPro;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Aop;
using Ufida.T.AA.Interface;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.MessageCenter.Interface;
using System.Xml;
using Ufida.T.EAP.MessageCenter.DTO;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.QueryExt.Interface;
using Ufida.T.EAP.Domains;
using Ufida.T.AA.DR.Interface;
using Ufida.T.AA.DR.DTO;
using Ufida.T.EAP.Session;
using Ufida.T.EAP.Privilege.DTO;

namespace Ufida.T.UIP.SM.MessageCenter
{
    [AjaxNamespace("CardHelper")]
    public class CardHelper
    {
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Normalizes each comma-separated ID to one quoted literal. An N prefix is removed,
        /// surrounding quotes are stripped with doubled quotes undone, and the result is escaped
        /// and quoted again. For example, "N'a''b', 5" gives "'a''b','5'", and a null or empty
        /// input gives "''".
        /// </summary>
        private static string BuildIdList(string ids)
        {
            List<string> items = new List<string>();
            foreach (string part in (ids ?? string.Empty).Split(','))
            {
                string id = part.Trim();
                if (id.StartsWith("N'", StringComparison.OrdinalIgnoreCase))
                {
                    id = id.Substring(1);
                }
                if (id.Length >= 2 && id.StartsWith("'") && id.EndsWith("'"))
                {
                    id = id.Substring(1, id.Length - 2).Replace("''", "'");
                }
                items.Add("'" + EscapeSql(id) + "'");
            }
            return string.Join(",", items);
        }

        [AjaxMethod]
        public PersonDTO GetPersonInfo(string userName)
        {
            // Only the first row returned for the user name is used. A row with an empty IdPerson
            // yields null before any person lookup.
            UFTable all = ServiceFactory.getService<IUserService>().GetUserByName(userName);
            if (all.Count > 0)
            {
                if (all.DataTable.Rows[0]["IdPerson"] == null || string.IsNullOrEmpty(all.DataTable.Rows[0]["IdPerson"].ToString()))
                {
                    return null;
                }
                IPersonService PLS = ServiceFactory.getService<IPersonService>();
                PersonDTO PDTO = PLS.FindById(all.DataTable.Rows[0]["IdPerson"].ToString());
                if (PDTO != null)
                {
                    // A disabled person or one without an ID is reported as null, the same as no
                    // match.
                    if (PDTO.Disabled || PDTO.ID == null)
                    {
                        return null;
                    }
                }

                return PDTO;
            }
            return null;
        }
        [AjaxMethod]
        public UserDTO GetUserByPersonId(string idPerson)
        {
            IUserService US = ServiceFactory.getService<IUserService>();
            string sql = " idperson='" + EscapeSql(idPerson) + "' and isstoped=0";
            IList<UserDTO> users = US.FindList(sql);
            if (users.Count > 0)
            {
                return users[0];
            }
            return null;
        }
        [AjaxMethod]
        public UserDTO GetUser(string idPerson, string voucherCode)
        {
            if (!String.IsNullOrEmpty(voucherCode))
            {
                IUserService US = ServiceFactory.getService<IUserService>();
                // Matches an active user for the person who is an administrator, holds the
                // voucher's Audit right directly, or belongs to a group that holds it. The first
                // such user is returned.
                string sql = " idperson='" + EscapeSql(idPerson) + "' and isstoped=0 " +
                    " and  (isadmin=1 " +
                    "or id in(select idactor from eap_holdfunctionauth where menucode=N'" + EscapeSql(voucherCode) + "' and name=N'Audit'" +
                     " union select userid from eap_usergrouprelation where groupid in " +
                    "(select idactor from eap_holdfunctionauth where menucode=N'" + EscapeSql(voucherCode) + "' and name=N'Audit')))";
                IList<UserDTO> users = US.FindList(sql);
                if (users.Count > 0)
                {
                    return users[0];
                }
            }
            else
            {
                return null;
            }
            return null;
        }
        [AjaxMethod]
        public UserDTO GetUserById(string idUser)
        {
            if (!string.IsNullOrEmpty(idUser))
            {
                IUserService US = ServiceFactory.getService<IUserService>();
                return US.FindById(idUser);
            }
            return null;
        }
        [AjaxMethod]
        public PersonDTO GetPersonInfoById(string id)
        {
            if (!string.IsNullOrEmpty(id))
            {
                IPersonService PLS = ServiceFactory.getService<IPersonService>();
                PersonDTO PDTO = PLS.FindById(id);
                if (PDTO != null)
                {
                    if (PDTO.Disabled || PDTO.ID == null)
                    {
                        return null;
                    }
                    return PDTO;
                }

            }
            return null;
        }

        [AjaxMethod]
        public PersonDTO GetPersonInfoByUserId(string userid)
        {
            IUserService US = ServiceFactory.getService<IUserService>();
            UserDTO user = US.FindById(userid);
            if (user != null && user.IdPerson != null)
            {
                IPersonService PLS = ServiceFactory.getService<IPersonService>();
                // Unlike the other person lookups, this one returns the person without checking
                // the Disabled flag.
                return PLS.FindById(user.IdPerson);
            }
            return null;
        }

        [AjaxMethod]
        public MessageTemplate GetMessageTemplate(string xml)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, LoadXml does not fetch external DTDs or entities.
            doc.XmlResolver = null;
            doc.LoadXml(xml);
            XmlNode node = doc.SelectSingleNode("selection");
            // The selection element must have exactly one child, and it must be a row with a
            // non-empty ID attribute. Any other shape falls through to the "only one" resource
            // message thrown below.
            if (node != null && node.ChildNodes.Count == 1)
            {
                XmlNode childNode = node.SelectSingleNode("row");
                if (childNode != null)
                {
                    string id = childNode.Attributes["ID"].Value;
                    if (!string.IsNullOrEmpty(id))
                    {
                        IMessageCenterService service = ServiceFactory.getService<IMessageCenterService>();
                        return service.GetMessageTemplate(id);
                    }
                }
            }
            throw new Exception(ResourceHelper.GetResourceValue("SM", "SM_MessageCenter_OnlyOne"));
        }

        [AjaxMethod]
        public bool IsSessionTimeOut()
        {
            // A missing context user is treated as an expired session.
            if (TPContext.Current.User == null)
                return true;
            else
                return false;
        }

        [AjaxMethod]
        public IList<UserDTO> GetUserDTOs(string whereSql)
        {
            // The argument is a comma-separated ID list, not a WHERE clause; it becomes " id in
            // (...)" through BuildIdList.
            whereSql = " id in (" + BuildIdList(whereSql) + ")";
            IUserService userService = ServiceFactory.getService<IUserService>();
            return userService.FindListWithPersonInfo(whereSql);
        }
        [AjaxMethod]
        public IList<PersonDTO> GetPersonDTOs(string whereSql)
        {
            whereSql = " id in (" + BuildIdList(whereSql) + ")";
            IUserService userService = ServiceFactory.getService<IUserService>();
            return userService.FindPersonList(whereSql);
        }
        [AjaxMethod]
        public IList<PersonDTO> GetPersonDTOs(string whereSql,string menuCode)
        {
            whereSql = " id in (" + BuildIdList(whereSql) + ")";
            IUserService userService = ServiceFactory.getService<IUserService>();
            return userService.FindPersonList(whereSql,menuCode);
        }
        [AjaxMethod]
        public MemberDTO GetMemberByCard(string cardNo)
        {
            // Returns the first member whose card code equals cardNo.
            return ServiceFactory.getService<IMember>().FindList("*", "cardcode='" + EscapeSql(cardNo) + "'")[0] as MemberDTO;
        }
        [AjaxMethod]
        public System.Collections.IList GetMemberDTOs(string ids)
        {
            ids = " id in (" + BuildIdList(ids) + ")";
            return ServiceFactory.getService<IMember>().FindList("*", ids);
        }


    }
}
