/*
 * User-defined archive DTOs: the archive itself, with no members and no table, and its dictionary
 * entry, mapped to eap_userdefinearticledict with a StructType EnumItem.
 */
using System;

// 自定义档案及其字典
namespace Ufida.T.AA.DTO.UserDefineArticle
{
    [Serializable]
    public class UserDefineArticleDTO : Ufida.T.EAP.Domains.DTO
    {
    }

    [Serializable, Ufida.T.EAP.Domains.Table("eap_userdefinearticledict")]
    public class UserDefineArticleDictDTO : Ufida.T.EAP.Domains.DTO
    {
        public Ufida.T.EAP.Domains.EnumItem StructType { get; set; }
    }
}
