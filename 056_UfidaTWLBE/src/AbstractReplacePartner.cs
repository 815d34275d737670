/*
 * Merges partner references: for each "table:idField:districtField" entry, HandleReplace appends
 * an UPDATE that points rows holding the replaced partner's ID at the kept partner's ID and
 * district. It then runs every statement in one execute call on the current DB session.
 */
using Ufida.T.AA.DTO;
using System.Collections.Generic;
using System.Text;
using Ufida.T.EAP.Dal;

namespace Ufida.T.WL.BE
{
    public class AbstractReplacePartner
    {
        // 合并替换与客户相关的字段 eg:{'TableName:FieldIDName:FieldDistrictName'}
        private IList<string> needReplaceList;

        public AbstractReplacePartner()
        {
            needReplaceList = new List<string> {
                "WL_LogisticsPieceWageSettle_Data: IdCustomer: IdDistrict"                         // 物流单据
            };
        }

        public void HandleReplace(PartnerDTO beReplacedPartner, PartnerDTO remainedPartner)
        {
            StringBuilder replacSql = new StringBuilder();
            foreach (string need in needReplaceList)
            {
                string[] aParam = need.Split(':');
                // Entries that do not split into exactly three parts are skipped.
                if (aParam.Length == 3)
                {
                    replacSql.AppendFormat(" Update {0}  set {1}=" + QuotedStr(remainedPartner.ID.ToString())
                              + " ,{2}=" + QuotedStr(remainedPartner.Iddistrict?.ToString())
                              + "  where {1}= " + QuotedStr(beReplacedPartner.ID.ToString()), aParam[0], aParam[1], aParam[2]);
                }
            }
            DBSessionFactory.getDBSession().execute(replacSql.ToString());
        }

        private string QuotedStr(string str)
        {
            // Doubles each single quote and wraps the text in quotes, so a null district becomes
            // the empty literal ''.
            return "'" + str?.Replace("'", "''") + "'";
        }
    }
}
