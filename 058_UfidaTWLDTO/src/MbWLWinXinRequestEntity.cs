/*
 * Extends the inherited request with a search period and a day count.
 */
using Ufida.T.PBC.DTO;

namespace Ufida.T.WL.DTO
{
    public  class MbWLWinXinRequestEntity : MbPBCWinXinRequestEntity
    {
        public string SearchPeriod { get; set; }

        public int CountDay { get; set; }
    }
}
