/*
 * Base steps for turning one source document into a target voucher. Valid, SetDTO and Create do
 * nothing here. GetDTO translates the source into the target, and Callback records the pairing in
 * the database. Subclasses override the steps and may preload toDTO before calling the base
 * GetDTO.
 */
using Ufida.T.ARAP.DTO;
using Ufida.T.ARAP.Interface;
using Ufida.T.AA.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.BusinessApplication;
using Ufida.T.BEI.DTO;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Interface;
using Lanmeria.TP.EAP.Translate.Interface;
using Ufida.T.EAP.Dal;
using Ufida.T.FI;
using Ufida.T.FI.Base;
using Ufida.T.IR.DTO;
using System;
using Ufida.T.EAP.Aop;

namespace Ufida.T.IR.BP
{
    public class CreateVoucherOperate
    {
        /// <summary>
        /// Target DTO shared between GetDTO and subclasses. A preset value is filled in rather than
        /// replaced.
        /// </summary>
        internal EAP.Domains.DTO toDTO;
        public virtual void Valid(EAP.Domains.DTO fromDTO, IRReconciliationSchemeDTO reconciliationSchemeDTO)
        {

        }
        /// <summary>
        /// Creates a plain DTO only when none was preset, translates fromDTO into it with the
        /// scheme's translation code, then syncs it before returning it.
        /// </summary>
        public virtual EAP.Domains.DTO GetDTO(EAP.Domains.DTO fromDTO, IRReconciliationSchemeDTO schemeDTO)
        {
            if (toDTO == null)
            {
                toDTO = new EAP.Domains.DTO();
            }
            ServiceFactory.getService<IDataTranslateEngine>().TranslateVoucher(schemeDTO.TranslateCode, fromDTO, toDTO);
            ServiceFactory.getService<IDTOPersisterHelper>().SyncDocDto(toDTO);
            return toDTO;
        }

        public virtual void SetDTO(EAP.Domains.DTO fromDTO, EAP.Domains.DTO toDTO, IRReconciliationSchemeDTO schemeDTO)
        {
        }

        public virtual void Create(EAP.Domains.DTO toDTO)
        {
        }

        /// <summary>
        /// Inserts one callback row linking the scheme, source ID and target ID with a fixed
        /// produce state, the current time and the target's maker. Text values are quote-escaped,
        /// while numeric placeholders are inserted as they format.
        /// </summary>
        public virtual void Callback(EAP.Domains.DTO fromDTO, EAP.Domains.DTO toDTO, IRReconciliationSchemeDTO schemeDTO)
        {
            string sql = string.Format(@"insert into IR_Reconciliation_Callback
	                                (
	                                    SchemeID,	
                                        FromVoucher,
	                                    FromVoucherID,
                                        ToVoucher,
	                                    ToVoucherID,
	                                    produceState,
	                                    produceTime,
	                                    producerId,
	                                    producer
	                                )
	                                values
	                                (   
	                                    {0},
	                                    '{1}',
	                                    {2},
	                                    '{3}',
	                                    {4},
	                                    {5},
	                                    '{6}',
	                                    {7},
	                                    '{8}'
	                                )",schemeDTO.ID, EscapeSql(schemeDTO.FromVoucher), fromDTO.ID, EscapeSql(schemeDTO.ToVoucher), toDTO.ID, "57346", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), toDTO.GetFieldValue("makerid"), EscapeSql(toDTO.GetFieldValue("maker")));
            DBSessionFactory.getDBSession().executeNonQuery(sql);
        }

        /// <summary>
        /// Doubles single quotes and turns null into an empty string. For example, a'b becomes
        /// a''b.
        /// </summary>
        private static string EscapeSql(object value)
        {
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }
    }
}
