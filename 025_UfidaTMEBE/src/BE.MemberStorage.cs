/*
 * Wraps the base voucher lookups for MemberStorageDTO records so that a found record has its
 * references synced and, when a Member is linked, its CardCode copied from that Member. FindById
 * and the four navigation finders each call the base finder first and return a null result without
 * further work. Otherwise they call SyncReferenceProperty, then read Member. FindById calls
 * ServiceFactory.getService before its lookup, while the navigation finders call it after syncing.
 * FindByIdNoAuth only syncs references, and the create and update hooks just call the base.
 */
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Aop;
using Ufida.T.ME.DTO;
using Ufida.T.BAP.BusinessApplication.Voucher;

namespace Ufida.T.ME.BE
{
    /// <summary>
    /// MemberStorage
    /// </summary>
    public class MemberStorage : BusinessVoucherTemplate<MemberStorageDTO>
    {
        /// <summary>
        /// Only a linked Member changes CardCode, so a record without one keeps whatever CardCode
        /// the base lookup loaded.
        /// </summary>
        public override MemberStorageDTO FindById(object id)
        {
            ServiceFactory.getService();//添加AOP
            MemberStorageDTO dto = base.FindById(id);
            if (dto == null)
            {
                return null;
            }
            // References must be synced before Member is read below, or Member may not be filled
            // in yet. A null dto from the base lookup is returned as is.
            Ufida.T.BAP.BusinessApplication.Tools.SyncReferenceHelper.SyncReferenceProperty(dto, null);
            if (dto.Member != null)
            {
                dto.CardCode = dto.Member.CardCode;
            }
            return dto;
        }
        /// <summary>
        /// Unlike FindById, there is no getService call and no CardCode copy, and the base result
        /// goes to SyncReferenceProperty as it is.
        /// </summary>
        public override MemberStorageDTO FindByIdNoAuth(object id)
        {
            MemberStorageDTO dto = base.FindByIdNoAuth(id);
            Ufida.T.BAP.BusinessApplication.Tools.SyncReferenceHelper.SyncReferenceProperty(dto, null);
            return dto;
        }
        /// <summary>
        /// totalCount is set by the base call even when no record matches. Only a non-null first
        /// record is synced and given its Member's CardCode.
        /// </summary>
        public override MemberStorageDTO FindFirst(out int totalCount, MemberStorageDTO dto, string whereOql, int standandLevel)
        {
            MemberStorageDTO dtofirst = base.FindFirst(out totalCount, dto, whereOql, standandLevel);
            if (dtofirst != null)
            {
                Ufida.T.BAP.BusinessApplication.Tools.SyncReferenceHelper.SyncReferenceProperty(dtofirst, null);
                ServiceFactory.getService();//添加AOP
                if (dtofirst.Member != null)
                {
                    dtofirst.CardCode = dtofirst.Member.CardCode;
                }
            }
            return dtofirst;
        }

        /// <summary>
        /// Same steps as FindFirst, applied to the last matching record.
        /// </summary>
        public override MemberStorageDTO FindLast(out int totalCount, MemberStorageDTO dto, string whereOql, int standandLevel)
        {
            MemberStorageDTO dtolast = base.FindLast(out totalCount, dto, whereOql, standandLevel);
            if (dtolast != null)
            {
                Ufida.T.BAP.BusinessApplication.Tools.SyncReferenceHelper.SyncReferenceProperty(dtolast, null);
                ServiceFactory.getService();//添加AOP
                if (dtolast.Member != null)
                {
                    dtolast.CardCode = dtolast.Member.CardCode;
                }
            }
            return dtolast;
        }

        /// <summary>
        /// totalCount and currentIndex come straight from the base call. The record after dto is
        /// synced and given its Member's CardCode only when one is found.
        /// </summary>
        public override MemberStorageDTO FindNext(out int totalCount, MemberStorageDTO dto, out int currentIndex, string whereOql, int standandLevel)
        {
            MemberStorageDTO dtonext = base.FindNext(out totalCount, dto, out currentIndex, whereOql, standandLevel);
            if (dtonext != null)
            {
                Ufida.T.BAP.BusinessApplication.Tools.SyncReferenceHelper.SyncReferenceProperty(dtonext, null);
                ServiceFactory.getService();//添加AOP
                if (dtonext.Member != null)
                {
                    dtonext.CardCode = dtonext.Member.CardCode;
                }
            }
            return dtonext;
        }

        /// <summary>
        /// Mirror of FindNext for the record before dto.
        /// </summary>
        public override MemberStorageDTO FindPrevious(out int totalCount, MemberStorageDTO dto, out int currentIndex, string whereOql, int standandLevel)
        {
            MemberStorageDTO dtoprevious = base.FindPrevious(out totalCount, dto, out currentIndex, whereOql, standandLevel);
            if (dtoprevious != null)
            {
                Ufida.T.BAP.BusinessApplication.Tools.SyncReferenceHelper.SyncReferenceProperty(dtoprevious, null);
                ServiceFactory.getService();//添加AOP
                if (dtoprevious.Member != null)
                {
                    dtoprevious.CardCode = dtoprevious.Member.CardCode;
                }
            }
            return dtoprevious;
        }

        public override string VoucherTypeCode
        {
            get
            {
                // Constant code reported through the base template's VoucherTypeCode property.
                return "ME26";
            }
        }

        public override string Module
        {
            get
            {
                return "ME";
            }
        }

        /// <summary>
        /// Both hooks only call the base implementation, so creation and update behave as in
        /// BusinessVoucherTemplate.
        /// </summary>
        protected override void OnCreated()
        {
            base.OnCreated();
        }
        protected override void OnUpdated()
        {
            base.OnUpdated();
        }
    }
}
