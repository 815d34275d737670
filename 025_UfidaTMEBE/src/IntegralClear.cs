/*
 * Reports and gates the clearing of a member's loyalty points by running raw SQL against the
 * member, point-detail and clear tables. GetIntegralInfo builds a MemberIntegralInfo from one sum
 * query per point type, each cut off at the DTO's ClearDate. It adds the points used between
 * ClearDate and OprateDate and the member's opening points. ValidateIntegralClear compares the
 * member's latest ME_IntegralClear date with the new ClearDate. GetMemberDTOList loads partial
 * MemberDTOs for a comma-separated id list, and ids reach the SQL through ToSqlLiteral, which
 * doubles any quotes inside them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.BAP.BusinessApplication.Voucher;
using Ufida.T.AA.DR.DTO;
using System.Data;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;
using Ufida.T.ME.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.EAP.DataStruct;

namespace Ufida.T.ME.BE
{
    /// <summary>
    /// Holds no fields; each query gets a session from DBSessionFactory when it runs, so the public
    /// methods can be called in any order.
    /// </summary>
    public   class IntegralClear:BusinessVoucherTemplate<IntegralClearDTO>
    {
              /// <summary>
              /// Each type sum covers detail rows with createdate &lt;= ClearDate, while
              /// UseIntegralCurDate covers the later window after ClearDate up to OprateDate. A row
              /// dated exactly on ClearDate therefore counts in the sums but not in used points.
              /// OpenIntegral comes from the DTO's Member and is not re-read from the database.
              /// </summary>
              public MemberIntegralInfo GetIntegralInfo(IntegralClearDTO integralClearDTO)
              {
                  MemberIntegralInfo memberIntegralInfo = new MemberIntegralInfo
                  {
                      MemberDTO = integralClearDTO.Member,
                      IntegralRetail = GetIntegral(integralClearDTO, "1639"), //零售获得积分 u8.stock.integraltype.integralretail
                      IntegralAdjust = GetIntegral(integralClearDTO, "1640"), //调整获得积分 u8.stock.integraltype.integraladjust
                      IntegralForGift = GetIntegral(integralClearDTO, "1642"), //赠送获得积分-u8.stock.integraltype.integralforgift
                      IntegralClear = GetIntegral(integralClearDTO, "1641"), //积分清除 u8.stock.integraltype.integralclear
                      IntegralSteadCash = GetIntegral(integralClearDTO, "1692"), //换现金-积分
                      IntegralStorage = GetIntegral(integralClearDTO, "2120"),   //充值赠送积分 u8.MemberIntegralScheme.AddIntegral
                      IntegralProjectStorage = GetIntegral(integralClearDTO, "56764"),   //项目充值赠送积分
                      IntegralSale = GetIntegral(integralClearDTO, "2119"),   //超额度消费增送积分 u8.MemberIntegral.OverCredi
                      IntegralForStorage = GetIntegral(integralClearDTO, "2118"),  //余额换现金-余额
                      UseIntegralCurDate = GetUseIntegral(integralClearDTO),   //使用积分
                      OpenIntegral = GetOpenIntegral(integralClearDTO.Member),    //期初积分
                      OprateDate = integralClearDTO.OprateDate,                                                   //截止日期
                      ClearDate = integralClearDTO.ClearDate 
                  };
                  return memberIntegralInfo;
          }



              /// <summary>
              /// Each comma-separated entry is trimmed, loses one pair of surrounding single quotes
              /// and is quoted again, so "1, '2'" becomes the IN list '1','2'. Only ID,
              /// CardPrintDate, Ts, BalanceIntegral, OpenIntegral and MemberState are filled, and
              /// MemberState is an EnumItem holding just the raw state Id. One DTO is returned per
              /// matching row, so ids with no row are absent from the result.
              /// </summary>
              public IList<MemberDTO> GetMemberDTOList(string ids)
              {
                  DBSession session = DBSessionFactory.getDBSession();
                  NewDTOPersister db = new NewDTOPersister();
                  var strSQL = string.Format("select id,OpenIntegral,CardPrintDate,MemberState,BalanceIntegral,ts,uid from aa_dr_member where id in({0})", ToSqlInList(ids));
                  DataTable dt = session.findTable(strSQL).DataTable;
                  IList<MemberDTO> Members = new List<MemberDTO>();
                  foreach (DataRow row in dt.Rows)
                  {
                      var member = new MemberDTO();
                      var item = new Ufida.T.EAP.Domains.EnumItem();
                      item.Id = row["MemberState"].ToString();
                      member.ID = row["id"];
                      member.CardPrintDate = TPDateTime.DBToDateTime(row["CardPrintDate"]);
                      member.Ts = row["ts"].ToString();
                      member.BalanceIntegral = MECommonHelper.SqlTypeToDecimal(row["BalanceIntegral"]);
                      member.OpenIntegral = MECommonHelper.SqlTypeToDecimal(row["OpenIntegral"]);
                      member.MemberState = item;
                      Members.Add(member);
                  }
                  return Members;
              }


              public bool ValidateIntegralClear(IntegralClearDTO integralClearDTO)
              {
                  // Allows the clear only when the member state Id matches "1636" (case-insensitive),
                  // and then when this member has no earlier clear row, or when the latest clear
                  // date is on or before the new ClearDate. An equal date passes.
                  string strSQL = "select top 1 ClearDate from ME_IntegralClear where idmember=" + ToSqlLiteral(integralClearDTO.Member.ID) + " order by cleardate desc";
                  // Holds the latest clear date for this member, or null or DBNull when no clear
                  // row exists; the first check below tests both.
                  object objMaxTime = FindValue(strSQL);
                  //如果是第一次清除积分并且会员状态是已开卡状态，则可直接清除
                  if ((objMaxTime == DBNull.Value || objMaxTime == null) && string.Compare(integralClearDTO.Member.MemberState.Id, "1636", true) == 0) 
                  {
                      return true;
                  }
                  //如果单据日期大于等于最后一次清除积分日期（第二次清除，并且状态是已开卡），则可以清除
                  if (TPDateTime.DBToDateTime(objMaxTime) <= integralClearDTO.ClearDate && string.Compare(integralClearDTO.Member.MemberState.Id, "1636", true) == 0)
                  {
                      return true;
                  }
                  return false;
              }

        /// <summary>
              /// 取Value
              /// </summary>
              /// <param name="strSQL">语句</param>
              /// <returns>Value</returns>
              private object FindValue(string strSQL)
              {
                  DBSession session = DBSessionFactory.getDBSession();
                  return session.findValue(strSQL);
              }

              /// <summary>
              /// Builds a createdate filter for the point-detail table. With no earlier clear it
              /// keeps everything up to ClearDate. Otherwise it keeps rows after the last clear
              /// date, converted with the Date style, up to ClearDate inclusive. Example: a last
              /// clear on day 10 and a ClearDate of day 20 give createdate &lt;= day 20 and
              /// createdate &gt; day 10.
              /// </summary>
              private string GetDateWhereOql(IntegralClearDTO integralClearDTO)
              {
                  string strSQL = "select top 1 cleardate from ME_IntegralClear where idmember=" + ToSqlLiteral(integralClearDTO.Member.ID) + " order by cleardate desc";
                  object objMaxTime = FindValue(strSQL);
                  string dateHql;
                  if (objMaxTime == DBNull.Value || objMaxTime == null)
                  {                  
                      dateHql = "createdate <=" + TPDateTime.ToSQL(integralClearDTO.ClearDate);
                  }
                  else
                  {
                      var maxClearTime = TPDateTime.ToDateTime(Convert.ToString(objMaxTime), TPDateTime.ToDateTimeStyle.Date);
                      dateHql = "createdate <= " + TPDateTime.ToSQL(integralClearDTO.ClearDate) + " and createdate>" + TPDateTime.ToSQL(maxClearTime);
                  }
                  return dateHql;
              }


              /// <summary>
              /// Sums one point type for the member over every detail row up to and including
              /// ClearDate, with no lower bound. When no row matches, SQL SUM returns NULL and that
              /// value goes to SqlTypeToDecimal.
              /// </summary>
              private decimal? GetIntegral(IntegralClearDTO integralClearDTO, string integralType)
              {
                  var strSQL = "select SUM(integral)   from AA_DR_MemberIntegralDetails where idmember=" + ToSqlLiteral(integralClearDTO.Member.ID) + " and createdate<=" + TPDateTime.ToSQL(integralClearDTO.ClearDate) +
                               " and integraltype='" + integralType + "'"; ;
                  return MECommonHelper.SqlTypeToDecimal(FindValue(strSQL));
              }

              /// <summary>
              /// Unlike GetIntegral, this adds four types together in a single sum and bounds the
              /// rows on both sides: after ClearDate, exclusive, and up to OprateDate, inclusive.
              /// </summary>
              private decimal? GetUseIntegral(IntegralClearDTO integralClearDTO)
              {   
                  //上次清积分日期到当前时间查询消费跟兑换的积分
                  var strSQL = "select SUM(integral)   from AA_DR_MemberIntegralDetails where createdate>" + TPDateTime.ToSQL(integralClearDTO.ClearDate) + " and createdate<=" + TPDateTime.ToSQL(integralClearDTO.OprateDate) + " and idmember=" + ToSqlLiteral(integralClearDTO.Member.ID) + " and integraltype in ('1642','1692','2118','1641')";  //零售消费积分（u8.stock.integraltype.retail.integralforgift），【积分兑换】(u8.stock.integraltype.mutibanktype.integralurrency.exchange) 【余额换现金】(u8.stock.integraltype.mutibanktype.superiorstorage.change) 换余额(MemberIntegralCashType.StorageChange)
                  return MECommonHelper.SqlTypeToDecimal(FindValue(strSQL));
              }


              /// <summary>
              /// For members loaded by GetMemberDTOList this value is the OpenIntegral column.
              /// </summary>
              private decimal? GetOpenIntegral(MemberDTO member)
              {
                  return MECommonHelper.SqlTypeToDecimal(member.OpenIntegral);
              }

              /// <summary>
              /// Wraps the value as a single-quoted SQL string and doubles any embedded quote, so
              /// a'b becomes 'a''b'. Convert.ToString turns null into an empty string.
              /// </summary>
              private static string ToSqlLiteral(object value)
              {
                  return "'" + Convert.ToString(value).Replace("'", "''") + "'";
              }

              /// <summary>
              /// Null ids are treated as an empty string. Stripping needs at least two characters,
              /// so a lone ' is kept and then escaped. Example: " 'a' , b" becomes 'a','b'.
              /// </summary>
              private static string ToSqlInList(string ids)
              {
                  return string.Join(",", (ids ?? string.Empty).Split(',')
                      .Select(s => s.Trim())
                      .Select(s => s.Length >= 2 && s.StartsWith("'") && s.EndsWith("'") ? s.Substring(1, s.Length - 2) : s)
                      .Select(s => ToSqlLiteral(s)));
              }
    }
}
