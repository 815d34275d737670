/*
 * Offers reference-sync steps for a voucher's head, entries, auxiliary items and cash flows. Every
 * method does nothing, so each list stays exactly as given.
 */
using System.Collections;
using System.Collections.Generic;

namespace Ufida.T.GL.BE.GLDoc.SyncReference
{
    /// <summary>Stand-in: 凭证同步前为源凭证及其分录、辅助项、现金流量补齐参照属性；此处参照已随DTO取出，不再补齐</summary>
    public class DocSyncReference
    {
        public void SyncHeadReferenceProperty(IList list) { }
        public void SyncReferenceProperty_Entry(IList<Ufida.T.EAP.Domains.DTO> list) { }
        public void SyncReferenceProperty_AuxInfo(IList<Ufida.T.EAP.Domains.DTO> list) { }
        public void SyncReferenceProperty_CashFlowInfo(IList<Ufida.T.EAP.Domains.DTO> list) { }
    }
}
