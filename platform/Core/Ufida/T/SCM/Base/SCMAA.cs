using Ufida.T.EAP.Domains;

namespace Ufida.T.SCM.Base
{
    /// <summary>Business types of the supply chain, by code (table aa_busitype).</summary>
    public static class SCMAA
    {
        public static DTO GetBusiTypeByCode(string code)
        {
            return new NewDTOPersister().SearchByCode(new BusiTypeDTO(), code);
        }
    }

    [Table("aa_busitype")]
    public class BusiTypeDTO : DTO
    {
    }
}
