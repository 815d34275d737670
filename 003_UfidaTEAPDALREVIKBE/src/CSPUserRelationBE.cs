/*
 * Keeps links between a local user and an external app user in EAP_AppUserAssociation, scoped per
 * app by a fixed ID string. GetAppId derives that string from CSPAppEnum and GetAppEnum maps it
 * back. Write methods build SQL text with string values passed through CSPCommonBE.EscapeSqlValue.
 * Some also append a token UPDATE from GenerateUpdateTokenSql, so the row and its tokens go
 * through one ExecuteUserCtrlTranSql call. Tokens are encrypted with EncryptUtils when written and
 * decrypted when read, with GUID-shaped or undecryptable text returned unchanged. Reads go through
 * FindUserRelationTable, which always adds the app filter, and then ConvertToRelationDTO.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Ufida.T.EAP.DALREVIK.DTO;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Encrypt;

namespace Ufida.T.EAP.DALREVIK.BE
{
    public class CSPUserRelationBE
    {
        /// <summary>
        /// Needs dto.CSPUserObj to be set. IsAdmin is stored as "1" or "0". The appended token
        /// UPDATE matches by the token's CSPUserId and app rather than by row ID, so it changes
        /// every row with that AppUserID and AppId.
        /// </summary>
        public void AddUserRelationDTO(string dsName, CSPUserRelationDTO dto)
        {
            string sql = @" INSERT INTO EAP_AppUserAssociation (ID, UserID, AppID, AppUserID, AppUserName, BindState,IsAdmin,LastUpdateTime) values ('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}'); ";
            sql = string.Format(sql, CSPCommonBE.EscapeSqlValue(dto.ID), CSPCommonBE.EscapeSqlValue(dto.TUserId), GetAppId(dto.AppEnum), CSPCommonBE.EscapeSqlValue(dto.CSPUserObj.CSPUserId), CSPCommonBE.EscapeSqlValue(dto.CSPUserObj.CSPUserName), dto.BindState, dto.CSPUserObj.IsAdmin ? "1" : "0", dto.LastUpdateTime);

            sql += GenerateUpdateTokenSql(dto.CSPUserObj.CSPUserTokenObj, dto.AppEnum);

            CSPCommonBE.ExecuteUserCtrlTranSql(dsName, sql);
        }

        /// <summary>
        /// Returns an empty string when there is no token object or its access token is null or
        /// empty, so callers can append or test the result. Otherwise it yields one UPDATE with
        /// both tokens encrypted, and ExpiredTime is formatted under the current culture.
        /// </summary>
        private string GenerateUpdateTokenSql(CSPUserTokenDTO userTokenObj, CSPAppEnum appEnum = CSPAppEnum.TYDH)
        {
            if (userTokenObj == null || string.IsNullOrEmpty(userTokenObj.AccessToken))
            {
                return "";
            }
            string sql = @"Update EAP_AppUserAssociation Set AccessToken='{0}',RefreshToken='{1}',ExpiredTime='{2}' where AppUserID='{3}' And AppId='{4}';";
            return string.Format(sql, EncryTokenStr(userTokenObj.AccessToken), EncryTokenStr(userTokenObj.RefreshToken), userTokenObj.ExpiredTime, CSPCommonBE.EscapeSqlValue(userTokenObj.CSPUserId), GetAppId(appEnum));
        }

        /// <summary>
        /// UserID, BindState and LastUpdateTime are always written; app-user fields and tokens are
        /// added only when CSPUserObj is set. Statements run in order, so ToBind with a new token
        /// first stores the token and then ends with AccessToken ''. RefreshToken and ExpiredTime
        /// keep what was written.
        /// </summary>
        public void UpdateUserRelationDTO(string dsName, CSPUserRelationDTO dto)
        {
            string sql = @" Update EAP_AppUserAssociation Set UserID='{0}',BindState='{1}',LastUpdateTime='{2}' where ID='{3}';";
            string retSql = string.Format(sql, CSPCommonBE.EscapeSqlValue(dto.TUserId), dto.BindState, dto.LastUpdateTime, CSPCommonBE.EscapeSqlValue(dto.ID));
            if (dto.CSPUserObj != null)
            {
                sql = @" Update EAP_AppUserAssociation Set AppUserID='{0}',AppUserName='{1}',IsAdmin='{2}' where ID='{3}';";
                retSql = retSql + string.Format(sql, CSPCommonBE.EscapeSqlValue(dto.CSPUserObj.CSPUserId), CSPCommonBE.EscapeSqlValue(dto.CSPUserObj.CSPUserName), dto.CSPUserObj.IsAdmin ? "1" : "0", CSPCommonBE.EscapeSqlValue(dto.ID));

                retSql = retSql + GenerateUpdateTokenSql(dto.CSPUserObj.CSPUserTokenObj, dto.AppEnum);

                if (dto.BindState != CSPUserBindSate.Bind)
                {
                    sql = @" Update EAP_AppUserAssociation Set AccessToken='' where ID='{0}';";
                    retSql = retSql + string.Format(sql, CSPCommonBE.EscapeSqlValue(dto.ID));
                }
            }

            CSPCommonBE.ExecuteUserCtrlTranSql(dsName, retSql);
        }

        /// <summary>
        /// Deletes by row ID alone, with no app filter.
        /// </summary>
        public void DeleteUserRelationDTO(string dsName, string id)
        {
            string sql = string.Format("Delete from EAP_AppUserAssociation where ID='{0}'", CSPCommonBE.EscapeSqlValue(id));
            CSPCommonBE.ExecuteUserCtrlTranSql(dsName, sql);
        }

        /// <summary>
        /// Nothing runs when GenerateUpdateTokenSql returns empty, meaning there is no token or no
        /// access token.
        /// </summary>
        public void UpdateToken(string dsName, CSPUserTokenDTO userTokenObj, CSPAppEnum appEnum)
        {
            string sql = GenerateUpdateTokenSql(userTokenObj, appEnum);
            if (string.IsNullOrEmpty(sql))
            {
                return;
            }
            CSPCommonBE.ExecuteUserCtrlTranSql(dsName, sql);
        }

        /// <summary>
        /// Empties the tokens and expiry of every row of the given app, whatever the user.
        /// </summary>
        public void DeleteAllToken(string dsName, CSPAppEnum appEnum)
        {
            string sql = "Update EAP_AppUserAssociation Set AccessToken='',RefreshToken='',ExpiredTime='' Where appId='" + GetAppId(appEnum) + "'";
            CSPCommonBE.ExecuteUserCtrlTranSql(dsName, sql);
        }

        /// <summary>
        /// whereSql is placed verbatim before the app filter. This call passes no app, so only rows
        /// of the default TYDH app are returned, and a null or empty whereSql returns all of them.
        /// </summary>
        public List<CSPUserRelationDTO> FindUserRelationDTOList(string dsName, string whereSql)
        {
            List<CSPUserRelationDTO> userRelationList = new List<CSPUserRelationDTO>();
            DataTable dt = FindUserRelationTable(dsName, whereSql);
            if (dt == null || dt.Rows.Count == 0)
            {
                return userRelationList;
            }

            foreach (DataRow dr in dt.Rows)
            {
                CSPUserRelationDTO rDto = ConvertToRelationDTO(dr);
                // ConvertToRelationDTO returns null only for a null row, so every fetched row
                // normally yields one entry.
                if (rDto != null)
                {
                    userRelationList.Add(rDto);
                }
            }

            return userRelationList;
        }

        /// <summary>
        /// The SELECT has no ORDER BY, so which matching row comes first is up to the database.
        /// </summary>
        public CSPUserRelationDTO FindFirstUserRelationDTO(string dsName, string whereSql, CSPAppEnum appEnum)
        {
            DataTable dt = FindUserRelationTable(dsName, whereSql, appEnum);
            if (dt == null || dt.Rows.Count == 0)
            {
                return null;
            }

            return ConvertToRelationDTO(dt.Rows[0]);
        }

        private DataTable FindUserRelationTable(string dsName, string whereSql, CSPAppEnum appEnum = CSPAppEnum.TYDH)
        {
            if (string.IsNullOrEmpty(whereSql))
            {
                // Keeps the statement valid as "where 1=1 And AppId='...'" when no condition is
                // given.
                whereSql = "1=1";
            }
            string sql = string.Format("SELECT ID, UserID, AppID, AppUserID, AppUserName, AccessToken, RefreshToken, ExpiredTime, BindState,IsAdmin,LastUpdateTime FROM dbo.EAP_AppUserAssociation where {0} And AppId='{1}'", whereSql, GetAppId(appEnum));
            DataTable dt = CSPCommonBE.GetUserCtrlDataTable(dsName, sql);
            return dt;
        }

        private CSPUserRelationDTO ConvertToRelationDTO(DataRow dr)
        {
            if (dr == null)
            {
                return null;
            }

            CSPUserRelationDTO rDto = new CSPUserRelationDTO();

            rDto.ID = dr["ID"].ToString();
            // A NULL AppID becomes TYDH through GetAppEnum("").
            rDto.AppEnum = dr["AppID"] == DBNull.Value ? GetAppEnum("") : GetAppEnum(dr["AppID"].ToString());
            rDto.TUserId = dr["UserID"] == DBNull.Value ? string.Empty : dr["UserID"].ToString();

            if (dr["BindState"] == DBNull.Value)
            {
                // A NULL, or on the next path an empty, BindState counts as UnBind.
                rDto.BindState = CSPUserBindSate.UnBind;
            }
            else
            {
                // 之前版本放的BindState的描述符的ID，这里需要兼容
                string bindstate = dr["BindState"].ToString();
                try
                {
                    rDto.BindState = string.IsNullOrEmpty(bindstate) ? CSPUserBindSate.UnBind : (CSPUserBindSate)Enum.Parse(typeof(CSPUserBindSate), bindstate, true);
                }
                catch
                {
                    // Text that is neither a member name nor one of these fixed ID strings reaches
                    // the final else, whose case-sensitive Enum.Parse fails and ends the whole
                    // read.
                    if (bindstate.Equals("C1C70C81-374B-4C8F-ACC8-23E66A3E0643", StringComparison.CurrentCultureIgnoreCase))
                    {
                        rDto.BindState = CSPUserBindSate.Bind;
                    }
                    else if (bindstate.Equals("A07ED4B8-2E23-4C4B-BADD-B65B04C8E662", StringComparison.CurrentCultureIgnoreCase))
                    {
                        rDto.BindState = CSPUserBindSate.UnBind;
                    }
                    else if (bindstate.Equals("B2B56BA9-5972-4F2E-B6FF-1BC474C22F4F", StringComparison.CurrentCultureIgnoreCase))
                    {
                        rDto.BindState = CSPUserBindSate.ToBind;
                    }
                    else
                    {
                        // 抛出异常
                        rDto.BindState = (CSPUserBindSate)Enum.Parse(typeof(CSPUserBindSate), bindstate);
                    }
                }
            }

            // A NULL time becomes now; other text goes to DateTime.Parse under the current
            // culture.
            rDto.LastUpdateTime = dr["LastUpdateTime"] == DBNull.Value ? DateTime.Now : DateTime.Parse(dr["LastUpdateTime"].ToString());

            rDto.CSPUserObj = new CSPUserDTO();
            rDto.CSPUserObj.CSPUserId = dr["AppUserID"] == DBNull.Value ? string.Empty : dr["AppUserID"].ToString();
            rDto.CSPUserObj.CSPUserName = dr["AppUserName"] == DBNull.Value ? string.Empty : dr["AppUserName"].ToString();
            // True only when the stored text is exactly "1"; NULL, "0" or any other text gives
            // false.
            rDto.CSPUserObj.IsAdmin = (dr["IsAdmin"] == DBNull.Value ? 0 : (dr["IsAdmin"].ToString() == "1" ? 1 : 0)) == 1;



            // The token object is created only for a non-empty AccessToken. Rows cleared by
            // DeleteAllToken therefore skip this block and never parse their empty ExpiredTime.
            if (dr["AccessToken"] != DBNull.Value && !string.IsNullOrEmpty(dr["AccessToken"].ToString()))
            {
                rDto.CSPUserObj.CSPUserTokenObj = new CSPUserTokenDTO();
                rDto.CSPUserObj.CSPUserTokenObj.CSPUserId = rDto.CSPUserObj.CSPUserId;
                rDto.CSPUserObj.CSPUserTokenObj.AccessToken = dr["AccessToken"] == DBNull.Value ? string.Empty : dr["AccessToken"].ToString();
                rDto.CSPUserObj.CSPUserTokenObj.RefreshToken = dr["RefreshToken"] == DBNull.Value ? string.Empty : dr["RefreshToken"].ToString();
                // A NULL expiry becomes now, so such a token reads as expiring at load time.
                rDto.CSPUserObj.CSPUserTokenObj.ExpiredTime = dr["ExpiredTime"] == DBNull.Value ? DateTime.Now : DateTime.Parse(dr["ExpiredTime"].ToString());

                // 兼容表里存的是明文串的情况，解密出异常时直接返回原串
                rDto.CSPUserObj.CSPUserTokenObj.AccessToken = DecryTokenStr(rDto.CSPUserObj.CSPUserTokenObj.AccessToken);
                rDto.CSPUserObj.CSPUserTokenObj.RefreshToken = DecryTokenStr(rDto.CSPUserObj.CSPUserTokenObj.RefreshToken);
            }

            return rDto;
        }

        /// <summary>
        /// Matches BindState against the enum name "Bind", so rows still holding the older ID
        /// strings never match. Returns the first user's name and password as stored, or null when
        /// there is no match.
        /// </summary>
        public Tuple<string, string> GetTUserNameAndPwdByCSPUserId(string dsName, string cspUserId, CSPAppEnum appEnum)
        {
            string sql = string.Format("select name,password from eap_user where id in (SELECT UserID FROM  EAP_AppUserAssociation where AppUserID='{0}' and BindState='{1}' and AppId='{2}') ", CSPCommonBE.EscapeSqlValue(cspUserId), CSPUserBindSate.Bind, GetAppId(appEnum));

            DataTable dt = CSPCommonBE.GetUserCtrlDataTable(dsName, sql);

            if (dt == null || dt.Rows.Count == 0)
            {
                return null;
            }

            return Tuple.Create<string, string>(dt.Rows[0][0].ToString(), dt.Rows[0][1].ToString());
        }

        /// <summary>
        /// Null or empty input is returned as is, so empty tokens are stored empty rather than
        /// encrypted.
        /// </summary>
        private string EncryTokenStr(string tokenStr)
        {
            if (string.IsNullOrEmpty(tokenStr))
            {
                return tokenStr;
            }

            EncryptUtils encryptUtils = new EncryptUtils();
            return encryptUtils.Encrypto(tokenStr);
        }

        /// <summary>
        /// A 36-character text with a dash that parses as a GUID is treated as a plain token and
        /// returned without calling Decrypto. Anything else is decrypted, and text that fails
        /// decryption comes back unchanged.
        /// </summary>
        private string DecryTokenStr(string tokenStr)
        {
            if (string.IsNullOrEmpty(tokenStr))
            {
                return tokenStr;
            }

            // 规则就是如果是36位且含有中横线，说明可能是明文串
            if (tokenStr.Length == 36 && tokenStr.Contains("-"))
            {
                Guid guidPsw = System.Guid.Empty;
                bool isGuid = Guid.TryParse(tokenStr, out guidPsw);
                // 如果是明文串，则直接返回
                if (isGuid)
                {
                    return tokenStr;
                }
            }

            try
            {
                EncryptUtils encryptUtils = new EncryptUtils();
                return encryptUtils.Decrypto(tokenStr);
            }
            catch
            {
                // 如果是明文串，则直接返回
                return tokenStr;
            }
        }

        /// <summary>
        /// Maps the enum to the fixed ID string stored in AppID; every value other than SKDZ falls
        /// back to the TYDH string.
        /// </summary>
        private string GetAppId(CSPAppEnum appEnum)
        {
            if (appEnum == CSPAppEnum.TYDH)
            {
                return "E37FD710-87CC-487A-BBF3-55423CB8AAD2";
            }

            if (appEnum == CSPAppEnum.SKDZ)
            {
                return "AC4BE11F-7C65-4F13-8406-6862C7C0F3D9";
            }

            // 默认返回统一高数的
            return "E37FD710-87CC-487A-BBF3-55423CB8AAD2";
        }

        /// <summary>
        /// Reverse of GetAppId, compared case-insensitively; a null, empty or unknown ID gives
        /// TYDH.
        /// </summary>
        private CSPAppEnum GetAppEnum(string appId)
        {
            if (string.IsNullOrEmpty(appId))
            {
                return CSPAppEnum.TYDH;
            }

            if (appId.Equals("E37FD710-87CC-487A-BBF3-55423CB8AAD2", StringComparison.CurrentCultureIgnoreCase))
            {
                return CSPAppEnum.TYDH;
            }

            if (appId.Equals("AC4BE11F-7C65-4F13-8406-6862C7C0F3D9", StringComparison.CurrentCultureIgnoreCase))
            {
                return CSPAppEnum.SKDZ;
            }

            // 默认返回统一高数的
            return CSPAppEnum.TYDH;
        }
    }
}
