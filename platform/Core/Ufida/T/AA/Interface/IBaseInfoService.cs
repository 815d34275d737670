using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.AA.Interface
{
    /// <summary>基础档案查询。</summary>
    public interface IBaseInfoService
    {
        IList Search(Ufida.T.EAP.Domains.DTO dto, Dictionary<string, object> contextParameters);
    }

    /// <summary>Reads the archive's rows by the OqlCommand the caller puts in the context ("OqlCommand").</summary>
    public class BaseInfoService : IBaseInfoService
    {
        public IList Search(Ufida.T.EAP.Domains.DTO dto, Dictionary<string, object> contextParameters)
        {
            object cmd;
            contextParameters.TryGetValue("OqlCommand", out cmd);
            return new NewDTOPersister().Search(dto, cmd as OqlCommand ?? new OqlCommand());
        }
    }
}
