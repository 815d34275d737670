using System.Collections;

// Basic-archive services (not in the repo) that 022 calls: answered by the service stand-in.
namespace Ufida.T.AA.Interface
{
    public interface IPartnerService
    {
        Ufida.T.EAP.Data.UFTable FindTable(string where);
        IList FindList(string whereOql);
        Ufida.T.AA.DTO.PartnerDTO FindById(object id);
        IList FindList(string selectFields, string where);
        string GetUserDefineActiveState();
        void Create(Ufida.T.AA.DTO.PartnerDTO dto);
    }

    public interface ISettleStyleService
    {
        Ufida.T.AA.DTO.SettleStyleDTO FindById(object id);
        IList FindList(string whereOql);
        IList FindList(string selectFields, string where);
        void Create(Ufida.T.AA.DTO.SettleStyleDTO dto);
    }
}
