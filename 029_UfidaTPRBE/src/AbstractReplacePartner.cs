/*
 * Merges one partner into another: HandleReplace runs the PR_SP_ReplacePartner stored procedure
 * with both partner IDs. Subclasses override SetNeedReplaceList to add entries to the shared
 * NeedReplaceList.
 */
using System.Collections.Generic;

namespace Ufida.T.PR.BE
{
    using Ufida.T.AA.DTO;
    using Ufida.T.EAP.Dal;

    /// <summary>
    /// 抽象合并伙伴父类
    /// </summary>
    public abstract class AbstractReplacePartner
    {
        private IList<string> needReplaceList = new List<string>();

        public IList<string> NeedReplaceList
        {
            get
            {
                return this.needReplaceList;
            }
        }

        public virtual void HandleReplace(PartnerDTO beReplacedPartner, PartnerDTO remainedPartner)
        {
            // Each ID is quoted by CommonHelper.QuotedStr; the first is the partner merged away,
            // the second the one kept.
            DBSessionFactory.getDBSession().execute
            (
                "EXEC\t[dbo].[PR_SP_ReplacePartner]" +
                " @beReplacedPartnerID = " + CommonHelper.QuotedStr(beReplacedPartner.ID.ToString()) + "," +
                "@remainedPartnerID = " + CommonHelper.QuotedStr(remainedPartner.ID.ToString())
            );
        }

        protected virtual void SetNeedReplaceList()
        {

        }
    }
}
