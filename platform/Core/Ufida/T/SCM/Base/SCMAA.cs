using Ufida.T.EAP.Domains;

namespace Ufida.T.SCM.Base
{
    using DTO = Ufida.T.EAP.Domains.DTO;

    /// <summary>Business types of the supply chain, by code (table aa_busitype).</summary>
    public static class SCMAA
    {
        public static DTO GetBusiTypeByCode(string code)
        {
            return new NewDTOPersister().SearchByCode(new Ufida.T.AA.DTO.BusiTypeDTO(), code);
        }
    }
}

namespace Ufida.T.AA.DTO
{
    [Ufida.T.EAP.Domains.Table("aa_busitype")]
    public class BusiTypeDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
