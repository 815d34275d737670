/*
 * Base for paged custom assistant list queries. Subclasses set m_type, and each request sends the
 * account book id under both ACCOUNTBOOK and bookID, together with the type, the one-based page
 * and the page size. GetResultString copies these fields into ParamDic just before the base
 * request, so changing m_page and calling it again fetches another page. The generic
 * GetResultList<T> fetches one page and unwraps resultObj.
 */
using Ufida.T.Tool.Upgrade.HKJAPI.Models;
namespace Ufida.T.Tool.Upgrade.HKJAPI
{
    /// <summary>
    /// 自定义辅助核算
    /// </summary>
    public class CustomAsistantApi : HKJApiBase
    {
        /// <summary>
        /// 自定义辅助核算(构造函数)
        /// </summary>
        /// <param name="orgAccount">组织账户</param>
        /// <param name="nodeToken">节点ToKen</param>
        /// <param name="bookCode">账套代码</param>
        public CustomAsistantApi(string orgAccount, string nodeToken = "", string bookCode = "0") 
            : base(orgAccount, nodeToken, bookCode)
        {
            m_methodUrl = "custom/assistant/list";
            m_size = 200;
            // Pages are one-based. Each GetResultList sets m_page back to 1.
            m_page = 1;
        }
        /// <summary>
        /// 类型
        /// </summary>
        protected string m_type;
        /// <summary>
        /// 页面大小
        /// </summary>
        protected int m_size;
        /// <summary>
        /// 页码
        /// </summary>
        protected int m_page;
        /// <summary>
        /// 账套ID
        /// </summary>
        protected string m_bookid;

        /// <summary>
        /// Every key is set or added, so repeated requests on one instance only overwrite values
        /// and never throw on duplicates.
        /// </summary>
        public override string GetResultString()
        {
            if (ParamDic.ContainsKey("ACCOUNTBOOK"))
            {
                ParamDic["ACCOUNTBOOK"] = m_bookid;
            }
            else
            {
                ParamDic.Add("ACCOUNTBOOK", m_bookid);
            }
            if (ParamDic.ContainsKey("bookID"))
            {
                ParamDic["bookID"] = m_bookid;
            }
            else
            {
                ParamDic.Add("bookID", m_bookid);
            }
            if (ParamDic.ContainsKey("types"))
            {
                ParamDic["types"] = m_type;
            }
            else
            {
                ParamDic.Add("types", m_type);
            }
            if (ParamDic.ContainsKey("page"))
            {
                ParamDic["page"] = m_page.ToString();
            }
            else
            {
                ParamDic.Add("page", m_page.ToString());
            }
            if (ParamDic.ContainsKey("size"))
            {
                ParamDic["size"] = m_size.ToString();
            }
            else
            {
                ParamDic.Add("size", m_size.ToString());
            }
            return base.GetResultString();
        }

        /// <summary>
        /// This overload takes no params array and is protected, so it does not override
        /// HKJApiBase.GetResultList. It returns default(T), which is null for reference types, when
        /// the reply or its resultObj is null.
        /// </summary>
        protected T GetResultList<T>(string bookid, int page)
        {
            m_bookid = bookid;
            m_page = page;
            // Request and deserialization errors are not caught and reach the caller.
            CustomAsistantReusltObj<T> jsonObj = Newtonsoft.Json.JsonConvert.DeserializeObject<CustomAsistantReusltObj<T>>(GetResultString());
            if (jsonObj != null && jsonObj.resultObj != null)
            {
                return jsonObj.resultObj;
            }
            return default(T);
        }
    }
}
