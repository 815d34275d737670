using System.Collections;

// Basic-archive services (not in the repo) that 022 calls: answered by the service stand-in.
namespace Ufida.T.AA.Interface
{
    public interface IPartnerService
    {
        IList FindList(string whereOql);
        IList FindList(string selectFields, string where);
        string GetUserDefineActiveState();
    }

    public interface ISettleStyleService
    {
        Ufida.T.AA.DTO.SettleStyleDTO FindById(object id);
        IList FindList(string whereOql);
    }
}
