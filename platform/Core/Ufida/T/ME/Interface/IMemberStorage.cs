/*
 * Member storage voucher service built on IBusinessVoucherService<MemberStorageDTO>. It covers
 * member lookup by card codes and voucher date, detail rows when members change, storage rules as
 * a DataTable, and bank account queries. It also handles batch and single creation with a
 * parameter dictionary, POS summaries by POS, shift and daily codes, and auditing by an account
 * number string. The rest covers post states, downloads from UMember, and an external code check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.BAP.BusinessApplication.BusinessVoucher;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.ME.DTO;
using Ufida.T.ME.DTO.MemberMBDTO;
using Ufida.T.SA.DTO;

namespace Ufida.T.ME.Interface
{
    public interface IMemberStorage : IBusinessVoucherService<MemberStorageDTO>
    {
        UFTable CheckAndGetMember(object memberCardCodes, DateTime voucherDate);
        IList<MemberStorageDetailDTO> MemberChanged(object memberIds, DateTime voucherDate, string isIDOrCardCode, object rowID, bool isMuti);
        DataTable GetSingleMemberStorageRules(DateTime voucherDate, string thisStorageAmount, string membercode);
        UFTable getMemberInfo(string[] whereSql);
        BankAccountDTO GetBankAccount();
        IList GetAuthBankAccount();
        /// <summary>
        /// The two enable checks take a member id and a uid, both as ints.
        /// </summary>
        bool IsEnableMemberStorageForMemberId(int id);
        bool IsEnableMemberStorageForMemberUId(int uid);
        void CreateBatch(IList<MemberStorageDTO> dtos, Dictionary<string, object> param);
        void CreateMemberStorage(MemberStorageDTO dto, Dictionary<string, object> param);
        string GetPosMemberStorageInfo(string poscode, string shiftCode, string dailyCode);
        string GetPosMemberStorageAll(string poscode, string shiftCode, string dailyCode);
        IList QueryLog(Dictionary<string, object> param);
        string QueryMemberStorage(Dictionary<string, object> param);
        void MemberStorageAudit(string cAcc_num);
        void OpenAPIMemberStorageSetUser(MemberStorageDTO dto, Dictionary<string, object> param);
        bool GetMemberStorePostStates(string voucherCode, string posCode, bool isShift);
        void SetMemberStoragePostStates();
        /// <summary>
        /// Overloaded: one form takes no arguments and the other takes start and end times as
        /// strings.
        /// </summary>
        void DownLoadMemberStorageFromUMember();
        void DownLoadMemberStorageFromUMember(string startTime, string endTime);
        bool CheckMemberStorageByExternalCode(string externalCode);
    }
}
