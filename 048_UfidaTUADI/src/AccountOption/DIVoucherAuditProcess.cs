/*
 * Hooks DI voucher types into audit and unaudit. Operate and Validate both look up the voucher
 * type code in a processor dictionary taken from UaUtil and skip codes it lacks. Operate registers
 * Audit/Unaudit menu visibility and lets the matched processor contribute before the base
 * operation. Validate blocks auditing while any row of the processor's DTO table has VoucherState
 * 181.
 */
using System.Collections.Generic;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;
using Ufida.T.UA.DI.AuditProcessor;

namespace Ufida.T.UA.DI.AccountOption
{
    public class DIVoucherAuditProcess : Ufida.T.BAP.BusinessApplication.AuditProcess.AbstractAuditProcessor
    {
        Dictionary<string, IDIAuditProcessor> instantceDic;
        /// <summary>
        /// Shared by both methods and overwritten on each call, so it holds the processor for the
        /// last code looked up.
        /// </summary>
        IDIAuditProcessor instance;

        public DIVoucherAuditProcess()
        {
            this.instantceDic = UaUtil.AuditProcessInstanceDic; 
        }

        public override void Operate(Ufida.T.SM.VoucherSetting.DTO.VoucherTypeDTO voucherTypeDto, Ufida.T.BAP.Base.AuditProcess.Interface.DataStatus dataStatus)
        {
            //dataStatus 0 :审核, 1:弃审  

            if (!instantceDic.ContainsKey(voucherTypeDto.Code))
            {
                return;
            }

            base.SetFunPopedomVisibilityByNameParaList.Add(new Ufida.T.BAP.BusinessApplication.SM.AlterMetaData.SetFunPopedomVisibilityByNamePara().setMenuCode(voucherTypeDto.Code).SetFieldNames("Audit", "Unaudit")); 
            
            instance = instantceDic[voucherTypeDto.Code];
            // Runs before base.Operate, so anything the processor sets on this object is present
            // when the base operation runs.
            instance.Process(this,dataStatus); //初始化到 instance 表体 

            base.Operate(voucherTypeDto, dataStatus);
        }

        public override bool Validate(Ufida.T.SM.VoucherSetting.DTO.VoucherTypeDTO voucherTypeDto, Ufida.T.BAP.Base.AuditProcess.Interface.DataStatus dataStatus)
        {
            //dataStatus 0 :审核, 1:弃审 

            if (!instantceDic.ContainsKey(voucherTypeDto.Code))
            {
                return true;
            }

            instance = instantceDic[voucherTypeDto.Code];
            Ufida.T.EAP.Domains.DTO dto = instance.GetDTO();
            //需要校验 表体.Item["VoucherState"] = 181，说明已转生成分销出库单
            DBSession dbs = DBSessionFactory.getDBSession();
            string outboundGeneratedState = "181";
string condition = " VoucherState = '" + outboundGeneratedState + "'";
            // Only dataStatus 0 is checked, and the count covers the DTO's whole table; any match
            // raises DR_UA_00006 with the voucher type name.
            if (dataStatus == 0 && (dbs.getCount(ORM.getTableName(dto), condition) > 0))
                throw new Ufida.T.EAP.ErrorInfo.BusinessException("DR_UA_00006", voucherTypeDto.Name);
            return true;
        }
        
    }
}
