// Stand-in (037): the members of IUserDefineArticleDictService that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System.Collections;
using System;
using Ufida.T.AA.DTO.UserDefineArticle;

namespace Ufida.T.AA.Interface.UserDefineArticle
{
    public partial interface IUserDefineArticleDictService
    {
        dynamic ResetMetaDataCache(params object[] args);
    }
}
