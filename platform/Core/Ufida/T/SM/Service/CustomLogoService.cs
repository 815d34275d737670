/*
 * Reads and writes per-account logo settings in the eap_CustomLogo table of the system data
 * source. Every read goes through FindLogos, which loads all rows joined to their account names
 * and then filters them in memory by normalized account number. The login page's entry and the
 * per-account entries therefore share one path. Writes replace each account's row by a delete
 * followed by an insert on one session. DecImgBase64 stands apart and splits a data URL into an
 * image type and its base64 payload.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text.RegularExpressions;
using Ufida.T.EAP.Dal;
using Ufida.T.SM.DTO.CustomLogo;
using Ufida.T.SM.Interface.CustomLogo;

namespace Ufida.T.SM.Service
{
    /// <summary>
    /// 自定义 logo（plainest form）: rows of eap_CustomLogo in the system data source, one per account number
    /// ("0": the login page's); the image is kept as the data URL it came in.
    /// </summary>
    public class CustomLogoService : ICustomLogo
    {
        /// <summary>
        /// Each query opens its own session and closes it in finally, so the session is closed even
        /// when the query throws.
        /// </summary>
        private static DataTable Find(string sql, params SqlParameter[] paras)
        {
            DBSession session = DBSessionFactory.getUserCtrlTranSession(DBSessionFactory.SystemDataSource);
            try
            {
                return session.findDataTable(sql, paras);
            }
            finally
            {
                session.close();
            }
        }

        private static List<CustomLogoDTO> FindLogos(IEnumerable<string> accNums)
        {
            // Leading zeros are stripped, so "007" becomes "7"; an all-zero number such as "000"
            // would become empty and is mapped to "0" instead. A null entry in accNums throws
            // here.
            List<string> nums = accNums.Select(n => n.TrimStart('0') == "" ? "0" : n.TrimStart('0')).ToList();
            // All logo rows are read and filtered afterwards. The left join keeps rows with no
            // matching EAP_Account, and those get an empty cAcc_Name because Convert.ToString of
            // DBNull gives "". isCustom is true only when the stored value reads "1".
            return Find("select l.*,a.cAcc_Name from eap_CustomLogo l left join EAP_Account a on a.cAcc_Num=l.cAcc_Num order by l.id").Rows.Cast<DataRow>()
                .Where(dr => nums.Contains(Convert.ToString(dr["cAcc_Num"])))
                .Select(dr => new CustomLogoDTO { id = Convert.ToInt32(dr["id"]), cAcc_Num = Convert.ToString(dr["cAcc_Num"]), cAcc_Name = Convert.ToString(dr["cAcc_Name"]), browserTitle = Convert.ToString(dr["browserTitle"]),
                    logo = Convert.ToString(dr["logo"]), imgUrl = Convert.ToString(dr["imgUrl"]), logoLink = Convert.ToString(dr["logoLink"]), isCustom = Convert.ToString(dr["isCustom"]) == "1" }).ToList();
        }

        public CustomLogoDTO GetLoginLogo()
        {
            // Returns null when no row is stored under "0".
            return FindLogos(new[] { "0" }).FirstOrDefault();
        }

        public string GetLoginLogoImg()
        {
            // Uses the same lookup as GetLogoImg, so a missing login logo gives an empty string,
            // not null.
            return GetLogoImg("0");
        }

        public string GetLogoImg(string accNum)
        {
            CustomLogoDTO dto = FindLogos(new[] { accNum }).FirstOrDefault();
            // An account without a row yields an empty string; otherwise imgUrl comes back exactly
            // as it was saved, such as a whole data URL.
            return dto == null ? string.Empty : dto.imgUrl;
        }

        /// <summary>data:image/png;base64,xxx → imgtype png, base64 xxx; anything else gives no entries.</summary>
        public Dictionary<string, string> DecImgBase64(string imgBase64)
        {
            Dictionary<string, string> ret = new Dictionary<string, string>();
            // Null input is matched as empty, so it fails and the dictionary stays empty.
            // Singleline lets the payload span line breaks, and the payload itself is not checked.
            // Example: "data:image/jpeg;base64,AAAA" gives imgtype jpg and base64 AAAA.
            Match m = Regex.Match(imgBase64 ?? "", @"^data:image/([\w.+-]+);base64,(.+)$", RegexOptions.Singleline);
            if (m.Success)
            {
                string type = m.Groups[1].Value.ToLower();
                // The lowercased subtype is mapped: jpeg becomes jpg, x-icon or vnd.microsoft.icon
                // become icon, and anything else (png, gif, svg+xml) is kept as it is.
                ret["imgtype"] = type == "jpeg" ? "jpg" : type == "x-icon" || type == "vnd.microsoft.icon" ? "icon" : type;
                ret["base64"] = m.Groups[2].Value;
            }
            return ret;
        }

        public void SaveLoginLogo(CustomLogoDTO dto)
        {
            // The dto's own cAcc_Num decides which row is replaced, so the caller must set it for
            // the login entry.
            savePortalLogoList(new List<CustomLogoDTO> { dto });
        }

        /// <summary>The accounts the admin keeps: all of EAP_Account.</summary>
        public List<string> GetAdminCaccNums()
        {
            return Find("select cAcc_Num from EAP_Account order by cAcc_Num").Rows.Cast<DataRow>().Select(dr => Convert.ToString(dr["cAcc_Num"])).ToList();
        }

        public List<CustomLogoDTO> GetPortalLogoList(List<string> accNums)
        {
            // A null list is treated as empty, which matches no rows and returns an empty list.
            return FindLogos(accNums ?? new List<string>());
        }

        public void savePortalLogoList(List<CustomLogoDTO> dtos)
        {
            DBSession session = DBSessionFactory.getUserCtrlTranSession(DBSessionFactory.SystemDataSource);
            try
            {
                foreach (CustomLogoDTO dto in dtos)
                {
                    // Deleting before inserting keeps at most one row per account number, and a
                    // repeated number later in the list replaces the earlier one. Null texts are
                    // stored as empty strings and isCustom as 1 or 0, which FindLogos reads back
                    // as true only for 1.
                    session.executeNonQuery("delete from eap_CustomLogo where cAcc_Num=@num", new SqlParameter("@num", dto.cAcc_Num));
                    session.executeNonQuery("insert into eap_CustomLogo(cAcc_Num,browserTitle,logo,imgUrl,logoLink,isCustom) values(@num,@title,@logo,@img,@link,@custom)",
                        new SqlParameter("@num", dto.cAcc_Num), new SqlParameter("@title", dto.browserTitle ?? ""), new SqlParameter("@logo", dto.logo ?? ""),
                        new SqlParameter("@img", dto.imgUrl ?? ""), new SqlParameter("@link", dto.logoLink ?? ""), new SqlParameter("@custom", dto.isCustom ? 1 : 0));
                }
            }
            finally
            {
                session.close();
            }
        }
    }
}
