/*
 * Builds and applies a per-user list of member-type upgrades held in ME_MemberUpgrade.
 * FindMemberUpgrade empties the whole table and refills it from the ME_MemberUpgradeSetting
 * thresholds, and UpgrideType picks which thresholds to use by checking which setting columns hold
 * nonzero values. Create, Update and Delete edit single rows keyed by code. Each row stores the
 * member's ts as memberts, so UPCheckChange can tell whether any member changed before
 * UPMemberUpgrade writes the history records and moves members to their new type. The
 * warning-report methods build read-only queries over the same joins and add row filters from
 * CommonFunctionHelper or GetAuthSql.
 */
namespace Ufida.T.ME.BE
{
    using Ufida.T.BAP.BusinessApplication.Voucher;
    using Ufida.T.DR.Base;
    using Ufida.T.EAP.Aop;
    using Ufida.T.EAP.Dal;
    using Ufida.T.EAP.Data;
    using Ufida.T.EAP.DataStruct;
    using Ufida.T.ME.DTO;
    using Ufida.T.PRT.Interface;
    using Ufida.T.SM.AccountOption.Interface;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Text;
    using System.Text.RegularExpressions;
    using Ufida.T.BAP.Base;
    using Ufida.T.EAP.Privilege.Interface;
    using Ufida.T.EAP.Domains;
    using Ufida.T.BAP.BusinessApplication.Entity;

    /// <summary>
    /// Voucher business object for MemberUpgradeDTO whose persistence overrides write
    /// ME_MemberUpgrade with hand-built SQL instead of relying on the template's default storage.
    /// </summary>
    public class MemberUpgrade : BusinessVoucherTemplate<MemberUpgradeDTO>
    {
        /// <summary>
        /// Stamps the current user as hand person and copies the attached member's Ts into MemberTs
        /// before handing over to the template. The protected Create reads MemberTs as hex, so it
        /// has to be set here. Without a member, MemberTs keeps whatever the caller supplied.
        /// </summary>
        public override MemberUpgradeDTO Create(MemberUpgradeDTO dto)
        {
            dto.HandPerson = this.UserInfo.PersonName;
            dto.IdHandPerson = this.UserInfo.UserID;
            if (dto.Member != null)
            {
                dto.MemberTs = dto.Member.Ts;
            }
            return base.Create(dto);
        }
        protected override void Create()
        {
            // memberts is binary, so the hex text from the DTO is turned into bytes and bound as a
            // parameter instead of being inlined in the SQL text.
            byte[] tsByte = Util.Util.ConvertHexToBytes(base.DTO.MemberTs);
            DBSession session = DBSessionFactory.getDBSession();
            // Text values have single quotes doubled before they are quoted, and a null DTO value
            // becomes SQL NULL. For example, NewCardCode "a'b" is written as 'a''b'. upgradetype
            // is fixed at '1663' for rows entered by hand, while rows generated by
            // FindMemberUpgrade use '1662'.
            String sql = "Insert INTO ME_MemberUpgrade (newcardcode,newcode,idmember,idnewmembertype,idhandperson,handperson,code,upgradetype,memberts) values ("
                            + (base.DTO.NewCardCode == null ? "NULL" : "'" + base.DTO.NewCardCode.Replace("'", "''") + "'") + ","
                            + (base.DTO.NewCode == null ? "NULL" : "'" + base.DTO.NewCode.Replace("'", "''") + "'") + ","
                            + (base.DTO.Idmember == null ? "NULL" : ("'" + base.DTO.Idmember.ToString()) + "'") + ","
                            + (base.DTO.IdnewMemberType == null ? "NULL" : ("'" + base.DTO.IdnewMemberType.ToString()) + "'") + ",'" + base.UserInfo.UserID + "','" + EscapeSql(base.UserInfo.PersonName) + "','" + EscapeSql(base.DTO.Code) + "','1663',@memberts)";
            // The name "memberts" must match the @memberts placeholder in the insert text.
            IDataParameter param = SqlHelper.getParameter("memberts", tsByte);
            try
            {
                session.Command.CommandText = sql;
                session.Command.Parameters.Add(param);
                session.Command.ExecuteNonQuery();

                // The insert leaves code empty, so code takes the generated id. This statement
                // touches every row whose code is still null, not only the one just inserted.
                string updateCodeSql = "update ME_MemberUpgrade set code=id where code is null ";
                DBSessionFactory.getDBSession().execute(updateCodeSql);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Mirrors the public Create: it fills in the hand person and copies the member's Ts before
        /// the template's update runs.
        /// </summary>
        public override MemberUpgradeDTO Update(MemberUpgradeDTO dto)
        {
            dto.HandPerson = this.UserInfo.PersonName;
            dto.IdHandPerson = this.UserInfo.UserID;
            if (dto.Member != null)
            {
                dto.MemberTs = dto.Member.Ts;
            }
            return base.Update(dto);
        }
        protected override void Update()
        {
            // If both the member and the target type have been cleared, the row is removed instead
            // of being kept as an empty upgrade.
            if (base.DTO.Idmember == null && base.DTO.IdnewMemberType == null)
            {
                Delete();
                return;
            }
            byte[] tsByte = Util.Util.ConvertHexToBytes(base.DTO.MemberTs);
            DBSession session = DBSessionFactory.getDBSession();
            // Unlike the insert, NewCardCode and NewCode always go through EscapeSql and are
            // always quoted. A null value therefore becomes the empty string '' rather than NULL.
            // UPMemberUpgrade treats '' and NULL the same way and falls back to the member's
            // current card and code.
            string cmdText = "UPDATE ME_MemberUpgrade SET idmember=" + (base.DTO.Idmember == null ? "NULL" : "'" + base.DTO.Idmember.ToString() + "'") + ",idnewmembertype=" + (base.DTO.IdnewMemberType == null ? "NULL" : "'" + base.DTO.IdnewMemberType.ToString() + "'") +
                                ",idhandperson='" + base.UserInfo.UserID + "',handperson='" + EscapeSql(base.UserInfo.PersonName) + "'" + ",newcardcode='" + EscapeSql(base.DTO.NewCardCode) + "'" + ",newcode='" + EscapeSql(base.DTO.NewCode) + "'" + ",upgradetype='1663',memberts=@memberts WHERE code='" + EscapeSql(base.DTO.Code) + "'";
            IDataParameter param = SqlHelper.getParameter("memberts", tsByte);
            try
            {

                session.Command.CommandText = cmdText;
                session.Command.Parameters.Add(param);
                // The row is matched only by code. If no row matches, the DTO is inserted through
                // Create, so Update behaves as an upsert.
                if (session.Command.ExecuteNonQuery() == 0)
                {
                    Create();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Removes the row whose code matches the DTO. A null Code passes through EscapeSql as null
        /// and becomes WHERE code='', which matches only rows with an empty code.
        /// </summary>
        protected override void Delete()
        {
            DBSession session = DBSessionFactory.getDBSession();
            string cmdText = "DELETE FROM ME_MemberUpgrade WHERE code='" + EscapeSql(base.DTO.Code) + "'";
            session.executeNonQuery(cmdText);
        }
        /// <summary>
        /// Turns a list of member ids into a single OR group of IN clauses and runs the string
        /// overload with it. For two chunks "1,2" and "3", the text becomes " AND (MemberDTO.id in
        /// (1,2) OR MemberDTO.id in (3))". An empty list skips the call entirely, so the table is
        /// not rebuilt, and the returned count is discarded.
        /// </summary>
        public void FindMemberUpgrade(IList idList, bool isStandard)
        {
            MECommonHelper helper = new MECommonHelper();
            IList<string> ids = helper.GetIdsList(idList, 100);
            string whereOql = string.Empty;
            foreach (string sIds in ids)
            {
                whereOql += (whereOql.Length == 0 ? " AND (" : " OR ") + "MemberDTO.id in (" + sIds + ")";
            }
            if (whereOql.Length > 0)
            {
                FindMemberUpgrade(whereOql + ")", isStandard);
            }
        }
        /// <summary>
        /// Rebuilds ME_MemberUpgrade in one batch: delete everything, insert the qualifying
        /// members, then set code to id. It returns the total number of rows in the table. whereOql
        /// is appended directly after the other conditions, so it must be empty or begin with AND.
        /// </summary>
        public int FindMemberUpgrade(string whereOql, bool isStandard)
        {
            string strAuth = CommonFunctionHelper.GetMemberDTOAuth();
            DBSession session = DBSessionFactory.getDBSession();
            string uidFilter = "";
            IAccountOptionService accountOptionService = ServiceFactory.getService<IAccountOptionService>();
            var memberCardType = accountOptionService.GetAccountInfo("ME", "UMember");
            // If the account option ME/UMember holds "1", only members with uid 0 are considered.
            if (memberCardType.Value == "1")
            {
                uidFilter = "AND MemberDTO.uid=0 ";
            }
            #region 遍历插入表
            // The DELETE has no WHERE clause, so every user's pending upgrade rows are cleared
            // before the table is refilled.
            StringBuilder sql = new StringBuilder("DELETE ME_MemberUpgrade \r\n");
            // Result 0, or any value outside 1 to 3, adds no insert. The batch then only empties
            // the table, and the method returns 0.
            int upgradeType = UpgrideType();
            switch (upgradeType)
            {
                case 1:  //用累计消费升级

                    // Each member is joined to every setting for its current type whose
                    // consumption threshold it has reached. The subquery then keeps only the
                    // highest threshold reached. With thresholds of 1000 and 5000, a TotalAmount
                    // of 6000 keeps the 5000 setting and 3000 keeps the 1000 setting. Settings
                    // tied at that maximum each yield a row.
                    sql.Append("Insert INTO ME_MemberUpgrade(idmember,idnewmembertype,idhandperson,handperson,upgradetype,memberts) " +
                               "SELECT  MemberDTO.id,MemberUpgradeSettingDTO.idaftermemtype,'" + UserInfo.UserID + "','" + EscapeSql(UserInfo.PersonName) + "','1662',MemberDTO.ts from AA_DR_Member MemberDTO " +
                               "INNER JOIN ME_MemberUpgradeSetting MemberUpgradeSettingDTO ON MemberDTO.idmembertype = MemberUpgradeSettingDTO.idbeforememtype AND MemberDTO.TotalAmount >= MemberUpgradeSettingDTO.LowestTotalConsumAmount " +
                               "INNER JOIN AA_DR_MemberType MemberTypeDTO ON MemberDTO.idmembertype=MemberTypeDTO.id WHERE MemberDTO.MemberState = '1636'  " + strAuth +
                               " AND MemberUpgradeSettingDTO.LowestTotalConsumAmount = (select MAX(LowestTotalConsumAmount) from ME_MemberUpgradeSetting where idbeforememtype = MemberDTO.idmembertype AND MemberDTO.TotalAmount >= LowestTotalConsumAmount) " + whereOql + uidFilter + "\r\n ");

                    break;
                case 2://用积分升级
                    // Same selection as the consumption case, but it compares BalanceIntegral with
                    // upgradecondition and keeps the highest integral threshold reached.
                    sql.Append("Insert INTO ME_MemberUpgrade(idmember,idnewmembertype,idhandperson,handperson,upgradetype,memberts) " +
                               "SELECT  MemberDTO.id,MemberUpgradeSettingDTO.idaftermemtype,'" + UserInfo.UserID + "','" + EscapeSql(UserInfo.PersonName) + "','1662',MemberDTO.ts from AA_DR_Member MemberDTO " +
                               "INNER JOIN ME_MemberUpgradeSetting MemberUpgradeSettingDTO ON MemberDTO.idmembertype = MemberUpgradeSettingDTO.idbeforememtype AND MemberDTO.BalanceIntegral >= MemberUpgradeSettingDTO.upgradecondition " +
                               "INNER JOIN AA_DR_MemberType MemberTypeDTO ON MemberDTO.idmembertype=MemberTypeDTO.id WHERE MemberDTO.MemberState = '1636' " + strAuth +
                               " AND MemberUpgradeSettingDTO.upgradecondition = (select MAX(upgradecondition) from ME_MemberUpgradeSetting where idbeforememtype = MemberDTO.idmembertype AND MemberDTO.BalanceIntegral >= upgradecondition) " + whereOql + uidFilter + "\r\n");
                    break;

                case 3://支持累计消费和积分升级

                    // Runs both the integral and the consumption selections with UNION ALL, so a
                    // member can get one row from each. The trailing delete looks at (idmember,
                    // idnewmembertype) pairs that occur more than once and deletes rows whose ts
                    // equals the largest ts of such a pair. Two rows with the same target thus
                    // collapse to one, while different targets both remain.
                    sql.Append("Insert INTO ME_MemberUpgrade(idmember,idnewmembertype,idhandperson,handperson,upgradetype,memberts) " +
                               "SELECT  MemberDTO.id,MemberUpgradeSettingDTO.idaftermemtype,'" + UserInfo.UserID + "','" + EscapeSql(UserInfo.PersonName) + "','1662',MemberDTO.ts from AA_DR_Member MemberDTO " +
                               "INNER JOIN ME_MemberUpgradeSetting MemberUpgradeSettingDTO ON MemberDTO.idmembertype = MemberUpgradeSettingDTO.idbeforememtype AND MemberDTO.BalanceIntegral >= MemberUpgradeSettingDTO.upgradecondition " +
                               "INNER JOIN AA_DR_MemberType MemberTypeDTO ON MemberDTO.idmembertype=MemberTypeDTO.id WHERE MemberDTO.MemberState = '1636' " + strAuth +
                               " AND MemberUpgradeSettingDTO.upgradecondition = (select MAX(upgradecondition) from ME_MemberUpgradeSetting where idbeforememtype = MemberDTO.idmembertype AND MemberDTO.BalanceIntegral >= upgradecondition) " + whereOql + uidFilter + "\r\n" +
                               "Union ALL \r\n" +
                               " SELECT  MemberDTO.id,MemberUpgradeSettingDTO.idaftermemtype,'" + UserInfo.UserID + "','" + EscapeSql(UserInfo.PersonName) + "','1662',MemberDTO.ts from AA_DR_Member MemberDTO " +
                               "INNER JOIN ME_MemberUpgradeSetting MemberUpgradeSettingDTO ON MemberDTO.idmembertype = MemberUpgradeSettingDTO.idbeforememtype AND MemberDTO.TotalAmount >= MemberUpgradeSettingDTO.LowestTotalConsumAmount " +
                               "INNER JOIN AA_DR_MemberType MemberTypeDTO ON MemberDTO.idmembertype=MemberTypeDTO.id WHERE MemberDTO.MemberState = '1636'  " + strAuth +
                               " AND MemberUpgradeSettingDTO.LowestTotalConsumAmount = (select MAX(LowestTotalConsumAmount) from ME_MemberUpgradeSetting where idbeforememtype = MemberDTO.idmembertype AND MemberDTO.TotalAmount >= LowestTotalConsumAmount) " + whereOql + uidFilter + "\r\n" +
                               "delete from ME_MemberUpgrade where ts in (select MAX(ts) from ME_MemberUpgrade group by idmember,idnewmembertype having COUNT(ts)>1)");

                    break;

                case 0:
                    break;
                default:
                    break;
            }
            #endregion

            // The code=id step runs in the same batch as the delete and the inserts, so every new
            // row gets a code before the count is read.
            string updateCodeSql = sql.ToString() + "\r\n update ME_MemberUpgrade set code=id where code is null ";
            session.executeNonQuery(updateCodeSql);

            string sqlText1 = string.Empty;

            // The count covers the whole table, with no filter on hand person or on whereOql.
            sqlText1 = sqlText1 + " SELECT count(*)  from ME_MemberUpgrade ";

            return Convert.ToInt32(session.findValue(sqlText1));
        }
        /// <summary>
        ///   结果集为0表示两种方式都没有设置；
        ///   结果集为1表示用金额方式升级會員；
        ///   結果為2表示用積分方式升級會員
        ///  结果集为3表示两种方式都设置了
        /// 
        /// </summary>
        /// <returns></returns>
        private int UpgrideType()
        {
            // Adds up the integral thresholds and the consumption thresholds over all setting
            // rows, treating NULL as 0, and classifies the result by which sum is positive. For
            // rows (200, NULL) and (NULL, 0), integral is 200 and Amount is 0, which gives 2. A
            // negative sum does not match any of the first three tests and ends up as 3.
            decimal integral = 0;
            decimal Amount = 0;
            int result = 0;
            DBSession session = DBSessionFactory.getDBSession();
            string sql = "select id,idaftermemtype,idbeforememtype,upgradecondition,LowestTotalConsumAmount from ME_MemberUpgradeSetting";
            DataTable dt = session.findDataTable(sql);
            foreach (DataRow dr in dt.Rows)
            {
                integral += Convert.ToDecimal((dr["upgradecondition"] == DBNull.Value) ? 0 : dr["upgradecondition"]);
                Amount += Convert.ToDecimal((dr["LowestTotalConsumAmount"] == DBNull.Value) ? 0 : dr["LowestTotalConsumAmount"]);
            }
            if (integral == 0 && Amount == 0)
            {
                result = 0;
            }
            else if (integral == 0 && Amount > 0)
            {
                result = 1;
            }
            else if (Amount == 0 && integral > 0)
            {
                result = 2;
            }
            else
            {
                result = 3;
            }
            return result;
        }
        /// <summary>
        /// 会员升级预警报表查询
        /// </summary>
        /// <param name="dto">参数</param>
        /// <param name="sqlWhere">SQL查询条件</param>
        /// <returns>符合条件的结果集</returns>
        public UFTable MemberUpgradeWarning(ForcastWarningQuery dto, string sqlWhere)
        {
            // The report lists every member and setting pair whose integral or consumption
            // threshold has been reached, not just the highest one. UNION drops rows that are
            // identical in both halves. The LEFT JOIN keeps a row even when the target type is
            // missing, leaving NewMemberType_Name null.
            DBSession session = DBSessionFactory.getDBSession();
            string strAuth = CommonFunctionHelper.GetMemberDTOAuth();

            // sqlWhere follows a bare AND in both halves, so it must be a non-empty condition
            // written against the MemberDTO, OldMemberType, NewMemberType or
            // MemberUpgradeSettingDTO aliases.
            String strSQL = @" SELECT MemberDTO.id as ID,MemberDTO.Code as Member_Code,MemberDTO.CardCode as Member_CardCode,
                    OldMemberType.Name as OldMemberType_Name,MemberDTO.Name as Member_Name,
                    MemberDTO.BalanceIntegral as Member_BalanceIntegral,NewMemberType.Name as NewMemberType_Name,
                    MemberDTO.TotalAmount as TotalAmount, 
                    MemberUpgradeSettingDTO.upgradecondition as UpgradeCondition, 
                    MemberUpgradeSettingDTO.LowestTotalConsumAmount as LowestTotalConsumAmount 
                     from AA_DR_Member MemberDTO 
                    INNER JOIN ME_MemberUpgradeSetting MemberUpgradeSettingDTO 
                    ON MemberDTO.idmembertype = MemberUpgradeSettingDTO.idbeforememtype 
                    AND MemberDTO.BalanceIntegral >= MemberUpgradeSettingDTO.upgradecondition 
                    INNER JOIN AA_DR_MemberType OldMemberType  
                    ON MemberDTO.idmembertype=OldMemberType.id 
                    LEFT JOIN AA_DR_MemberType NewMemberType 
                    ON NewMemberType.id=MemberUpgradeSettingDTO.idafterMemType WHERE MemberDTO.MemberState = '1636' " + strAuth + " AND " + sqlWhere + @" UNION 
                    SELECT MemberDTO.id as ID,MemberDTO.Code as Member_Code,MemberDTO.CardCode as Member_CardCode,
                    OldMemberType.Name as OldMemberType_Name,MemberDTO.Name as Member_Name,
                    MemberDTO.BalanceIntegral as Member_BalanceIntegral,NewMemberType.Name as NewMemberType_Name,
                    MemberDTO.TotalAmount as TotalAmount,MemberUpgradeSettingDTO.upgradecondition as UpgradeCondition,
                    MemberUpgradeSettingDTO.LowestTotalConsumAmount as LowestTotalConsumAmount 
                     from AA_DR_Member MemberDTO 
                    INNER JOIN ME_MemberUpgradeSetting MemberUpgradeSettingDTO ON MemberDTO.idmembertype = MemberUpgradeSettingDTO.idbeforememtype AND MemberDTO.totalamount >= MemberUpgradeSettingDTO.LowestTotalConsumAmount 
                    INNER JOIN AA_DR_MemberType OldMemberType ON MemberDTO.idmembertype=OldMemberType.id 
                    LEFT JOIN AA_DR_MemberType NewMemberType ON NewMemberType.id=MemberUpgradeSettingDTO.idafterMemType  WHERE MemberDTO.MemberState = '1636' " + strAuth + " AND " + sqlWhere;
            // An order clause is added only if it is a comma-separated list of names made of word
            // characters, dots or brackets, each with an optional asc or desc. Member. prefixes
            // are then rewritten to the query's alias, so "Member.Code desc, Name" becomes
            // "MemberDTO.Code desc, Name". Any other text is ignored, and the rows come back
            // unordered.
            if (!String.IsNullOrEmpty(dto.OrderByFields) && Regex.IsMatch(dto.OrderByFields, @"^\s*[\w\.\[\]]+(\s+(asc|desc))?(\s*,\s*[\w\.\[\]]+(\s+(asc|desc))?)*\s*$", RegexOptions.IgnoreCase))
            {
                strSQL = strSQL + " order by " + dto.OrderByFields.Replace("Member.", "MemberDTO.");
            }
            return session.findTable(strSQL);
        }

        /// <summary>
        /// Builds paged warning SQL. Each total greater than zero switches on one UNION branch:
        /// integral, consumption or storage. The totals only act as switches, and their values
        /// never reach the SQL. OrderBySql has to be a complete ORDER BY clause because it is
        /// placed inside OVER().
        /// </summary>
        public string BuildeMemberUpgradeWarningSqlString(string sqlWhere, decimal totalIntegral = 0, decimal totalAmount = 0, decimal totalStorageAmount = 0, string OrderBySql = "", int beginIndex = 1, int endIndex = 0)
        {
            if (string.IsNullOrEmpty(OrderBySql))
            {
                OrderBySql = "ORDER BY Member_Code";
            }
            string strAuth = CommonFunctionHelper.GetMemberDTOAuth();

            StringBuilder strSQL = new StringBuilder(@"SELECT ROW_NUMBER() over( " + @OrderBySql + @") as rowno, * FROM(");
            strSQL.Append(@"
                    SELECT MemberDTO.id AS ID,
                           MemberDTO.code AS Member_Code,
                           MemberDTO.cardcode AS Member_CardCode,
                           OldMemberType.name AS OldMemberType_Name,
                           MemberDTO.name AS Member_Name,
                           MemberDTO.balanceintegral AS Member_BalanceIntegral,
                           NewMemberType.name AS NewMemberType_Name,
                           MemberDTO.totalamount AS TotalAmount,
                           MemberUpgradeSettingDTO.upgradecondition AS ME_MemberUpgradeWarn_UpgradeCondition,
                           MemberUpgradeSettingDTO.LowestTotalConsumAmount AS ME_MemberUpgradeWarn_LowestTotalConsumAmount,
                           MemberUpgradeSettingDTO.LowestStorageAmount AS ME_MemberUpgradeWarn_TotalAmount
                    FROM AA_DR_Member MemberDTO
                        INNER JOIN ME_MemberUpgradeSetting MemberUpgradeSettingDTO
                            ON MemberDTO.idmembertype = MemberUpgradeSettingDTO.idbeforememtype
                        INNER JOIN AA_DR_MemberType OldMemberType
                            ON MemberDTO.idmembertype = OldMemberType.id
                        LEFT JOIN AA_DR_MemberType NewMemberType
                            ON NewMemberType.id = MemberUpgradeSettingDTO.idaftermemtype
                    WHERE 1>2 ");
            // The base select uses WHERE 1>2, so it returns no rows but fixes the column list that
            // the UNION branches append to. With all three totals at 0, the query still runs and
            // returns an empty set.
            if (totalIntegral > 0)
            {
                // In each branch, {0} is the state literal, {1} is sqlWhere and {2} is the
                // row-authorization text. sqlWhere again follows a bare AND and must not be empty.
                strSQL.AppendFormat(@" UNION 
                    SELECT MemberDTO.id AS ID,
                           MemberDTO.code AS Member_Code,
                           MemberDTO.cardcode AS Member_CardCode,
                           OldMemberType.name AS OldMemberType_Name,
                           MemberDTO.name AS Member_Name,
                           MemberDTO.balanceintegral AS Member_BalanceIntegral,
                           NewMemberType.name AS NewMemberType_Name,
                           MemberDTO.totalamount AS TotalAmount,
                           MemberUpgradeSettingDTO.upgradecondition AS ME_MemberUpgradeWarn_UpgradeCondition,
                           MemberUpgradeSettingDTO.LowestTotalConsumAmount AS ME_MemberUpgradeWarn_LowestTotalConsumAmount,
						   MemberUpgradeSettingDTO.LowestStorageAmount AS ME_MemberUpgradeWarn_TotalAmount
                    FROM AA_DR_Member MemberDTO
                        INNER JOIN ME_MemberUpgradeSetting MemberUpgradeSettingDTO
                            ON MemberDTO.idmembertype = MemberUpgradeSettingDTO.idbeforememtype
                               AND MemberDTO.balanceintegral >= MemberUpgradeSettingDTO.upgradecondition
                        INNER JOIN AA_DR_MemberType OldMemberType
                            ON MemberDTO.idmembertype = OldMemberType.id
                        LEFT JOIN AA_DR_MemberType NewMemberType
                            ON NewMemberType.id = MemberUpgradeSettingDTO.idaftermemtype
                    WHERE MemberDTO.memberstate = '{0}' {2} AND {1}", "1636", sqlWhere, strAuth);
            }
            if (totalAmount > 0)
            {
                strSQL.AppendFormat(@" UNION 
                    SELECT MemberDTO.id AS ID,
                           MemberDTO.code AS Member_Code,
                           MemberDTO.cardcode AS Member_CardCode,
                           OldMemberType.name AS OldMemberType_Name,
                           MemberDTO.name AS Member_Name,
                           MemberDTO.balanceintegral AS Member_BalanceIntegral,
                           NewMemberType.name AS NewMemberType_Name,
                           MemberDTO.totalamount AS TotalAmount,
                           MemberUpgradeSettingDTO.upgradecondition AS ME_MemberUpgradeWarn_UpgradeCondition,
                           MemberUpgradeSettingDTO.LowestTotalConsumAmount AS ME_MemberUpgradeWarn_LowestTotalConsumAmount,
						   MemberUpgradeSettingDTO.LowestStorageAmount AS ME_MemberUpgradeWarn_TotalAmount
                    FROM AA_DR_Member MemberDTO
                        INNER JOIN ME_MemberUpgradeSetting MemberUpgradeSettingDTO
                            ON MemberDTO.idmembertype = MemberUpgradeSettingDTO.idbeforememtype
                               AND MemberDTO.totalamount >= MemberUpgradeSettingDTO.LowestTotalConsumAmount
                        INNER JOIN AA_DR_MemberType OldMemberType
                            ON MemberDTO.idmembertype = OldMemberType.id
                        LEFT JOIN AA_DR_MemberType NewMemberType
                            ON NewMemberType.id = MemberUpgradeSettingDTO.idaftermemtype
                    WHERE MemberDTO.memberstate = '{0}' {2} AND {1}", "1636", sqlWhere, strAuth);
            }
            // The storage branch compares totalstorage with LowestStorageAmount. In every branch,
            // the column named ME_MemberUpgradeWarn_TotalAmount carries LowestStorageAmount.
            if (totalStorageAmount > 0)
            {
                strSQL.AppendFormat(@" UNION 
                    SELECT MemberDTO.id AS ID,
                           MemberDTO.code AS Member_Code,
                           MemberDTO.cardcode AS Member_CardCode,
                           OldMemberType.name AS OldMemberType_Name,
                           MemberDTO.name AS Member_Name,
                           MemberDTO.balanceintegral AS Member_BalanceIntegral,
                           NewMemberType.name AS NewMemberType_Name,
                          MemberDTO.totalamount AS TotalAmount,
                           MemberUpgradeSettingDTO.upgradecondition AS ME_MemberUpgradeWarn_UpgradeCondition,
                           MemberUpgradeSettingDTO.LowestTotalConsumAmount AS ME_MemberUpgradeWarn_LowestTotalConsumAmount,
						   MemberUpgradeSettingDTO.LowestStorageAmount AS ME_MemberUpgradeWarn_TotalAmount
                    FROM AA_DR_Member MemberDTO
                        INNER JOIN ME_MemberUpgradeSetting MemberUpgradeSettingDTO
                            ON MemberDTO.idmembertype = MemberUpgradeSettingDTO.idbeforememtype
                               AND MemberDTO.totalstorage >= MemberUpgradeSettingDTO.LowestStorageAmount
                        INNER JOIN AA_DR_MemberType OldMemberType
                            ON MemberDTO.idmembertype = OldMemberType.id
                        LEFT JOIN AA_DR_MemberType NewMemberType
                            ON NewMemberType.id = MemberUpgradeSettingDTO.idaftermemtype
                    WHERE MemberDTO.memberstate = '{0}' {2} AND {1}", "1636", sqlWhere, strAuth);
            }
            strSQL.Append(" ) t");
            // ROW_NUMBER starts at 1, so the bounds are shifted by one. beginIndex 0 with endIndex
            // 19 keeps rows 1 to 20. Paging is skipped when the two indexes are equal or endIndex
            // is 0 or less, which is the case for the default arguments 1 and 0.
            if (beginIndex != endIndex && endIndex > 0)
            {
                strSQL.AppendFormat(" where rowno between {0} and {1}", beginIndex + 1, endIndex + 1);
            }
            return strSQL.ToString();
        }

        public string BuildeMemberUpgradeWarningCountSqlString()
        {
            string strAuth = GetAuthSql();
            String strSQL = string.Empty;

            // A single join with all three thresholds combined by OR, filtered by GetAuthSql
            // rather than CommonFunctionHelper and with no caller-supplied condition. Each member
            // and setting pair counts once, so a member that matches two settings counts twice.
            // BalanceStorage is passed through DR_FN_StorageEncrypt with argument 1, and an empty
            // or NULL result compares as 0.
            strSQL = strSQL + @" SELECT count(*) from AA_DR_Member MemberDTO INNER JOIN ME_MemberUpgradeSetting MemberUpgradeSettingDTO ON MemberDTO.idmembertype = MemberUpgradeSettingDTO.idbeforememtype AND ( MemberDTO.balanceintegral >= MemberUpgradeSettingDTO.upgradecondition OR isnull(NULLIF(dbo.DR_FN_StorageEncrypt(convert(varchar(8000),MemberDTO.BalanceStorage),1), ''),0) >= MemberUpgradeSettingDTO.LowestStorageAmount OR MemberDTO.totalamount >= MemberUpgradeSettingDTO.LowestTotalConsumAmount )  WHERE MemberDTO.MemberState = '1636'  " + strAuth;
            return strSQL;
        }

        public int MemberUpgradeWarningCount()
        {
            DBSession session = DBSessionFactory.getDBSession();
            String strSQL = string.Empty;

            // Runs the count text from BuildeMemberUpgradeWarningCountSqlString on a session and
            // converts the single value to int.
            strSQL = BuildeMemberUpgradeWarningCountSqlString();

            return Convert.ToInt32(session.findValue(strSQL));
        }

        public void InitMemberUpgradeWarningUserSearchPlan(int userId)
        {
            // The user id is formatted as a bare number into the EXEC text for the stored
            // procedure ME_MemberUpgradeWarningUserSearchPlan.
            string sql = string.Format("EXEC ME_MemberUpgradeWarningUserSearchPlan {0}", userId);

            DBSessionFactory.getDBSession().execute(sql);
        }

        /// <summary>
        /// 查询指定范围的会员升级信息
        /// </summary>
        public IList FindPage(int begin, int end)
        {
            // Field paths for the persister: member columns with their state and type, plus the
            // new card code and new member type of each upgrade row.
            string selectedFields = "Member.{ID,Code,Name,CardCode,Mobilephone,TotalIntegral,BalanceIntegral,TotalAmount,TotalConsumTimes,ts}," +
                                    "Member.MemberState.{ID,Code,Name},Member.MemberType.{ID,Code,Name}," +
                                    "MemberUpgradeDTO.NewCardCode,MemberUpgradeDTO.NewMemberType.{ID,Code,Name},ts";
            // " 1=1 " places no filter, so the page covers all rows in the table, limited only by
            // begin and end.
            return DTOPersisterHelper.FindTableByIndex(new MemberUpgradeDTO(), selectedFields, " 1=1 ", begin, end).getDTOs(new MemberUpgradeDTO(), 2);
        }

        public IList FindMemberCanUpgrade(string whereOql, bool isStand)
        {
            DBSession session = DBSessionFactory.getDBSession();
            // The text ends in "AND" with no trailing space, so whereOql must start with a space
            // and be a bare condition, for example " MemberDTO.idmembertype=5".
            string sql = "SELECT ID FROM AA_DR_Member MemberDTO Where MemberDTO.MemberState = '1636' AND";
            if (isStand)
            {
                // This exists test checks only the integral threshold. Consumption-only settings
                // do not make a member qualify here.
                whereOql = whereOql + " AND exists(select * from ME_MemberUpgradeSetting MemberUpgradeSettingDTO where MemberUpgradeSettingDTO.idbeforememtype = MemberDTO.idmembertype AND MemberDTO.BalanceIntegral >= MemberUpgradeSettingDTO.upgradecondition)";

            }
            sql = sql + whereOql;
            DataTable tb = session.findDataTable(sql);
            IList members = new ArrayList();
            foreach (DataRow r in tb.Rows)
            {
                // Ids come back as strings in column order, ready to be passed to the IList
                // overload of FindMemberUpgrade.
                members.Add(r[0].ToString());
            }
            return members;
        }
        /// <summary>
        /// 用于会员卡、会员选择时获取选择字段
        /// </summary>
        /// <param name="templateName"></param>
        /// <returns></returns>
        public string GetSelectFields(string templateName)
        {
            //会员选择时需要用到的会员信息包含会员类型和会员状态信息
            if (templateName == @"MemberSelect")
            {
                // The MemberSelect template gets member fields together with the member state,
                // member type and identification type.
                return @"MemberDTO.{ID,Code,Name,CardCode,Mobilephone,TotalIntegral,BalanceIntegral,TotalAmount,OpenConsumTimes,TotalConsumTimes,IdentificationCode},MemberDTO.MemberState.{ID,Code,Name},MemberDTO.MemberType.{ID,Code,Name},MemberDTO.IdentificationType.{ID,Code,Name}";
            }
            //其他情况返回所有字段
            return null;
        }

        /// <summary>
        /// 升级清空积分
        /// </summary>
        /// <returns>需清空积分（balance）或储值（storage）的标记行</returns>
        public DataTable CheckIsIntegralClear()
        {
            DBSession dbsession = DBSessionFactory.getDBSession();
            // Two TOP 1 probes joined with UNION ALL, so the result has zero, one or two rows. A
            // 'balance' row appears if any of this user's upgrades moves a member with a nonzero
            // integral balance from an integral type to a non-integral one. A 'storage' row
            // appears in the same way for nonzero storage detail rows and the isstorage flags.
            string sql = @" select top 1 1,'balance' from ME_MemberUpgrade 
                    INNER JOIN AA_DR_MemberType NewMemberType
                    ON ME_MemberUpgrade.idnewmembertype=NewMemberType.id
                    INNER JOIN AA_DR_Member Member
                    ON ME_MemberUpgrade.idmember = Member.id
                    INNER JOIN AA_DR_MemberType OldMemberType
                    ON Member.idmembertype = OldMemberType.id
                    WHERE Member.balanceintegral is not null
                    and Member.balanceintegral<>0 
                    AND OldMemberType.isintegral = 1
                    AND NewMemberType.isintegral = 0
                    AND  ME_MemberUpgrade.idhandperson ={0}
	                Union All   
	                select top 1 1,'storage' from ME_MemberUpgrade 
                    INNER JOIN AA_DR_MemberType NewMemberType
                    ON ME_MemberUpgrade.idnewmembertype=NewMemberType.id
                    INNER JOIN AA_DR_Member Member
                    ON ME_MemberUpgrade.idmember = Member.id
                    INNER JOIN AA_DR_MemberStorageDetails StorageDetail
                    ON Member.id=StorageDetail.idmember
                    INNER JOIN AA_DR_MemberType OldMemberType
                    ON Member.idmembertype = OldMemberType.id
                    WHERE StorageDetail.storage is not null
                    and StorageDetail.storage<>0 
                    AND OldMemberType.isstorage = 1
                    AND NewMemberType.isstorage = 0
                    AND  ME_MemberUpgrade.idhandperson ={0}";

            // {0} is filled with the quoted user id in both probes.
            return dbsession.findDataTable(string.Format(sql, "'" + UserInfo.UserID + "'"));
        }

        /// <summary>
        /// Runs a scalar query on a fresh session and returns the raw value, which the callers
        /// convert to int.
        /// </summary>
        private object FindValue(string strSQL)
        {

            DBSession session = DBSessionFactory.getDBSession();
            return session.findValue(strSQL);

        }
        public bool UPCheckChange()
        {
            // count1 counts this user's rows whose stored memberts still equals the member's
            // current ts. count2 counts all of this user's rows that have a matching member.
            string GetCountSql1 = "Select count(1) from  ME_MemberUpgrade,AA_DR_Member  where ME_MemberUpgrade.idmember = AA_DR_Member.id AND ME_MemberUpgrade.memberts = AA_DR_Member.ts AND  ME_MemberUpgrade.idhandperson = '" + this.UserInfo.UserID + "'";
            int count1 = Convert.ToInt32(FindValue(GetCountSql1));

            string GetCountSql2 = "Select count(1) from  ME_MemberUpgrade,AA_DR_Member  where ME_MemberUpgrade.idmember = AA_DR_Member.id AND  ME_MemberUpgrade.idhandperson = '" + this.UserInfo.UserID + "'";
            int count2 = Convert.ToInt32(FindValue(GetCountSql2));


            // Equal counts mean no listed member has changed since its row was written. With
            // count2 10 and count1 9, one member changed and the result is false. Rows whose
            // member no longer exists are left out of both counts.
            if (count1 == count2)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        public IList UPGetSpecialMemberUpgradeList()
        {
            // Loads names, card and code changes, and the IsIntegral flag on both the old and the
            // new type, so the caller can handle these rows separately.
            string selectedFields = "ID,Code,Name,NewCardCode,NewCode,Member.MemberType.{ID,Code,Name,IsIntegral},Member.{ID,Code,Name,CardCode,BalanceIntegral,ts},NewMemberType.{ID,Code,Name,IsIntegral}";
            // Keeps this user's rows that move a member to a non-integral type, or that change its
            // card code or code.
            string whereOql = " MemberUpgradeDTO.idhandperson = '" + this.UserInfo.UserID + "' AND (NewMemberType.IsIntegral = 0 OR Member.CardCode<>NewCardCode OR Member.Code<>NewCode)";
            return FindList(selectedFields, whereOql);
        }
        /// <summary>
        /// 升级会员
        /// </summary>
        public void UPMemberUpgrade()
        {
            // Uses the login day with the current hour, minute and second. The history date
            // therefore follows the business date rather than the clock date.
            DateTime currentDateTime = new DateTime(base.UserInfo.LoginDate.Year, base.UserInfo.LoginDate.Month, base.UserInfo.LoginDate.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
            string GetUpdateSql = @"update A set A.idmembertype=U.idnewmembertype from AA_DR_MemberNew A inner join ME_MemberUpgrade U on U.idmember=A.id and U.idhandperson='" + this.UserInfo.UserID + "'";

            // An empty or NULL new card code or new code falls back to the member's current value,
            // so the history always has a value in both fields. The old card code, old code and
            // old type come from the member row.
            string GetInsertSql = @"Insert AA_DR_MemberUpgradeRecord(handperson,idhandperson,newcardcode,newcode,upgradetype,oldcardcode,oldcode,idmember,idnewmembertype,idoldmembertype,upgradedate) select handperson,idhandperson,case when (newcardcode='' OR newcardcode IS NULL) then Member.cardcode else newcardcode end newcardcode,
            case when (newcode='' OR newcode IS NULL) then Member.code else newcode end newcode,upgradetype, Member.cardcode,Member.code,Member.id,idnewmembertype,member.idmembertype," + TPDateTime.ToSQL(currentDateTime) + " from ME_MemberUpgrade MemberUpgrade Inner JOIN  AA_DR_Member Member ON MemberUpgrade.idmember=member.id WHERE MemberUpgrade.idhandperson='" + this.UserInfo.UserID + "'";


            string GetIntegralForGiftSql = @"update G set G.idmembertype=U.idnewmembertype from ME_IntegralForGift G inner join ME_MemberUpgrade U on U.idmember=G.idmember and U.idhandperson='" + this.UserInfo.UserID + "'";

            // The history insert comes first in the batch, so the old values are read before the
            // member type and the ME_IntegralForGift type are updated. The ME_MemberUpgrade rows
            // themselves are left in place.
            DBSessionFactory.getDBSession().execute(GetInsertSql + "\r\n" + GetUpdateSql + "\r\n" + GetIntegralForGiftSql);

        }

        /// <summary>
        /// 自动升级会员
        /// </summary>
        public void MemberAtuoUpgrade()
        {
            DBSession session = null;
            try
            {
                // Uses a session with a transaction controlled here, which makes the commit, the
                // rollback and the close below this method's job.
                session = DBSessionFactory.getUserCtrlTranSession();
                // Calls ME_SP_MemberAtuoUpgrade only if that procedure exists and
                // EAP_AccInformation has MemberAutoUpgrade set to 1. Otherwise the batch does
                // nothing and the empty transaction is committed.
                String strSQL = @" IF EXISTS (select 1 from sysobjects where id = object_id(N'ME_SP_MemberAtuoUpgrade') and OBJECTPROPERTY(id, N'IsProcedure') = 1)
begin
  IF EXISTS (select 1 from EAP_AccInformation where Name='MemberAutoUpgrade' and Value=1)
  begin
    exec ME_SP_MemberAtuoUpgrade
  end
end ";
                session.executeNonQuery(strSQL);
                session.commit();
            }
            catch (Exception ex)
            {
                // session stays null if getUserCtrlTranSession itself fails, so the rollback and
                // the close are guarded.
                if (session != null)
                {
                    session.rollback();
                }
                throw ex;
            }
            finally
            {
                if (session != null)
                {
                    session.close();
                }
            }
        }

        private string GetAuthSql()
        {
            // Each non-empty row-authorization list from CommonFunctionHelper.GetRowAuth adds one
            // AND filter on the MemberDTO alias. Store, person and partner filters also let
            // through members with a null link, but the member filter does not. With a person list
            // of "3,7", it adds " and ([MemberDTO].idperson is null or [MemberDTO].idperson in
            // (3,7)) ". All-empty lists give "".
            string strAuth = "";
            string workForNameStore = CommonFunctionHelper.GetRowAuth("601");
            string workForNamePerson = CommonFunctionHelper.GetRowAuth("96");
            string workForNamePartner = CommonFunctionHelper.GetRowAuth("75");
            string workForNameMember = CommonFunctionHelper.GetRowAuth("607");

            if (!string.IsNullOrEmpty(workForNameStore))
            {
                strAuth = strAuth + " and ([MemberDTO].idstore is null or [MemberDTO].idstore in (" + workForNameStore + ")) ";
            }
            if (!string.IsNullOrEmpty(workForNamePerson))
            {
                strAuth = strAuth + " and ([MemberDTO].idperson is null or [MemberDTO].idperson in (" + workForNamePerson + ")) ";
            }

            if (!string.IsNullOrEmpty(workForNamePartner))
            {
                strAuth = strAuth + " and ([MemberDTO].idpartner is null or [MemberDTO].idpartner in (" + workForNamePartner + ")) ";
            }
            if (!string.IsNullOrEmpty(workForNameMember))
            {
                strAuth = strAuth + " and ([MemberDTO].id in (" + workForNameMember + ")) ";
            }
            return strAuth;
        }
        /// <summary>
        /// 零售 公用方法
        /// </summary>
        /// <param name="archivesName"></param>
        /// <returns></returns>
        private static string GetRowAuthByArchiveName(String archivesName)
        {
            // Returns null when the archive has full authorization, and the user's
            // row-authorization SQL otherwise. An unknown name maps to an empty archive id.
            string userID = BusinessContext.Current.UserInfo.UserID;
            string[] archivesIDs = { GetArchiveID(archivesName) };
            IHoldRowAuthService rowAuthService = ServiceFactory.getService<IHoldRowAuthService>();
            //判断是否全行授权
            IList<string> archivesIsAllList = rowAuthService.GetArchivesIsAllAuth(archivesIDs);
            Dictionary<string, string> archivesIsAllDic = new Dictionary<string, string>();
            foreach (string archivesIsAll in archivesIsAllList)
            {
                // Each entry is expected to look like "id:value". An entry without a colon fails
                // when the second part is read, and a repeated id makes Dictionary.Add throw.
                string[] archivesIsAlls = archivesIsAll.Split(new String[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
                archivesIsAllDic.Add(archivesIsAlls[0], archivesIsAlls[1]);
            }
            if (archivesIsAllDic.ContainsKey(archivesIDs[0]))
            {
                return null;
            }
            else
            {
                return rowAuthService.GetRowAuthSqlByName(userID, archivesName);
            }
        }
        /// <summary>
        /// 零售 公用方法
        /// </summary>
        /// <param name="BaseInfoName"></param>
        /// <returns></returns>
        private static String GetArchiveID(String BaseInfoName)
        {
            // Maps DTO names to archive ids without regard to case. Any other name gets an empty
            // string.
            if (BaseInfoName.Equals("PartnerDTO", StringComparison.OrdinalIgnoreCase))
            {
                return "75";
            }
            else if (BaseInfoName.Equals("DepartmentDTO", StringComparison.OrdinalIgnoreCase))
            {
                return "240";
            }
            else if (BaseInfoName.Equals("PersonDTO", StringComparison.OrdinalIgnoreCase))
            {
                return "96";
            }
            else if (BaseInfoName.Equals("InventoryDTO", StringComparison.OrdinalIgnoreCase))
            {
                return "241";
            }
            else if (BaseInfoName.Equals("UserDTO", StringComparison.OrdinalIgnoreCase))
            {
                return "551";
            }
            else if (BaseInfoName.Equals("WarehouseDTO", StringComparison.OrdinalIgnoreCase))
            {
                return "78";
            }
            else if (BaseInfoName.Equals("ProjectDTO", StringComparison.OrdinalIgnoreCase))
            {
                return "251";
            }
            return string.Empty;
        }

        private static string EscapeSql(string value)
        {
            // Doubles single quotes so the value can sit inside a quoted SQL literal, turning
            // "a'b" into "a''b". Null stays null, and when concatenated it produces nothing, so
            // the caller's quotes then form ''.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
