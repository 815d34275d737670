/*
 * Declares the user-defined archive contracts. One reads a page of an archive's rows and creates a
 * row, both chosen by article name. The other lists and creates dictionary entries, with listing
 * variants for reference and for setting.
 */
using System.Collections;
using Ufida.T.AA.DTO.UserDefineArticle;

namespace Ufida.T.AA.Interface.UserDefineArticle
{
    /// <summary>自定义档案：按档案名(字典名)存取</summary>
    public interface IUserDefineArticleService
    {
        System.Collections.Generic.List<Ufida.T.EAP.Domains.DTO> SearchPage(string articleName, string where, string orderBy);
        void Create(string articleName, Ufida.T.EAP.Domains.DTO dto);
    }

    public partial interface IUserDefineArticleDictService
    {
        IList FindList(string selectFields, string where);
        IList FindListForReference();
        IList FindListForSet(string where);
        void Create(UserDefineArticleDictDTO dto);
    }
}
