/*
 * Serves voucher data to the sync tool as generic DTO lists: voucher headers, entries,
 * auxiliary-accounting lines and cash-flow lines. Each getter runs an OQL search with the caller's
 * field list and where clause through NewDTOPersister, using a prototype DTO of the wanted type.
 * It then passes the collected list to the shared DocSyncReference instance, which processes the
 * reference properties for that kind of record before the list is returned.
 */
using System.Collections.Generic;
using Ufida.T.EAP.Domains;
using Ufida.T.Tool.Sync.Interface;
using Ufida.T.Tool.Sync.Interface.GL;
using Ufida.T.GL.DTO.GLDoc;
using Ufida.T.AA.FI.Interface;
using Ufida.T.GL.Interface;
using Ufida.T.GL.BE.GLDoc.SyncReference;
using Ufida.T.GL.BE.Common.SyncReference;
using Ufida.T.GL.DTO;
namespace Ufida.T.Tool.Sync.Service.GL
{
	/// <summary>
	/// 同步凭证服务
	/// </summary>
    public class SyncDocService : ISyncDoc
    {
	    /// <summary>
	    /// One reference helper is shared by all four getters and lives as long as this service.
	    /// </summary>
	    protected DocSyncReference docSyncReference = new DocSyncReference();


        #region 同步凭证相关
	    /// <summary>
	    /// 获取凭证列表
	    /// </summary>
        public System.Collections.Generic.List<EAP.Domains.DTO> GetDocList(string selectedFields, string whereOql)
        {
            List<EAP.Domains.DTO> list = new List<EAP.Domains.DTO>();
            OqlCommand qDto = new OqlCommand();
            qDto.SelectOql = selectedFields;
            qDto.WhereOql = whereOql;
            // The search is a plain query: no DISTINCT, no child details and no associated
            // objects. Only the selected fields are loaded.
            qDto.Distinct = false;
            qDto.IncludeDetail = false;
            qDto.IncludeAssociation = false;
            NewDTOPersister vPersister = new NewDTOPersister();
            foreach (DocDTO dto in vPersister.Search(new DocDTO(), qDto))
            {
                list.Add(dto);
            }
            // Header references are processed on the whole list once, after the search finishes.
            docSyncReference.SyncHeadReferenceProperty(list);
            return list;
        }

		/// <summary>
		/// 获取凭证分录列表
		/// </summary>
        public System.Collections.Generic.IList<EAP.Domains.DTO> GetEntryList(string selectedFields, string whereOql)
        {
            
            IList<EAP.Domains.DTO> list = new List<EAP.Domains.DTO>();
            OqlCommand qDto = new OqlCommand();
            qDto.SelectOql = selectedFields;
            qDto.WhereOql = whereOql;
            qDto.Distinct = false;
            qDto.IncludeDetail = false;
            qDto.IncludeAssociation = false;
            NewDTOPersister vPersister = new NewDTOPersister();
            foreach (EntryDTO dto in vPersister.Search(new EntryDTO(), qDto))
            {
                list.Add(dto);
            }
            // Entry lists use the entry-specific reference routine.
            docSyncReference.SyncReferenceProperty_Entry(list);
            return list;
        }

		/// <summary>
		/// 获取凭证辅助核算列表
		/// </summary>
        public System.Collections.Generic.IList<EAP.Domains.DTO> GetAuxiliaryInfoList(string selectedFields, string whereOql)
        {
            IList<EAP.Domains.DTO> list = new List<EAP.Domains.DTO>();
            OqlCommand qDto = new OqlCommand();
            qDto.SelectOql = selectedFields;
            qDto.WhereOql = whereOql;
            qDto.Distinct = false;
            qDto.IncludeDetail = false;
            qDto.IncludeAssociation = false;
            NewDTOPersister vPersister = new NewDTOPersister();
            foreach (AuxiliaryInfoDTO dto in vPersister.Search(new AuxiliaryInfoDTO(), qDto))
            {
                list.Add(dto);
            }
            // Auxiliary-information lines use their own reference routine.
            docSyncReference.SyncReferenceProperty_AuxInfo(list);
            return list;
        }

		/// <summary>
		/// 获取现金流信息
		/// </summary>
        public System.Collections.Generic.IList<EAP.Domains.DTO> GetCashInfoList(string selectedFields, string whereOql)
        {
            IList<EAP.Domains.DTO> list = new List<EAP.Domains.DTO>();
            OqlCommand qDto = new OqlCommand();
            qDto.SelectOql = selectedFields;
            qDto.WhereOql = whereOql;
            qDto.Distinct = false;
            qDto.IncludeDetail = false;
            qDto.IncludeAssociation = false;
            NewDTOPersister vPersister = new NewDTOPersister();
            foreach (CashFlowInfoDTO dto in vPersister.Search(new CashFlowInfoDTO(), qDto))
            {
                list.Add(dto);
            }
            // Cash-flow lines use the cash-flow reference routine.
            docSyncReference.SyncReferenceProperty_CashFlowInfo(list);
            return list;
        } 
        #endregion
}
}
