using Ufida.T.EAP.Interface;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.SCM.Base
{
    using DTO = Ufida.T.EAP.Domains.DTO;

    /// <summary>Adds a DTO's user-defined and free-item fields to a bar-code detail dictionary (each dynamic field under its name).</summary>
    public static class SCMBarCode
    {
        public static void ConvertToDetailDicForInventoryUserDefine(DTO inventory, Dictionary<string, string> detailDic) { Add(inventory, detailDic); }

        public static void ConvertToDetailDicForVoucherFreeItem(DTO detail, Dictionary<string, string> detailDic) { Add(detail, detailDic); }

        public static void ConvertToDetailDicForVoucherUserDefine(DTO detail, Dictionary<string, string> detailDic) { Add(detail, detailDic); }

        private static void Add(DTO dto, Dictionary<string, string> detailDic)
        {
            if (dto == null) return;
            for (int i = 0; i < dto.DynamicPropertyKeys.Count; i++)
                detailDic[dto.DynamicPropertyKeys[i].ToString()] = System.Convert.ToString(dto.DynamicPropertyValues[i]);
        }
    }

    /// <summary>The user-defined fields of a voucher or the inventory, as select-field text: none are defined here.</summary>
    public static class SCMUserDefineField
    {
        public static string GetUserDefineFields(string voucherName, string dtoName, string alias, string separator, UserDefineFieldsEnum kind, bool withFreeItem, bool withUserDefine) { return ""; }

        public static string GetUserDefineFields(string voucherName, string dtoName, string alias, string separator) { return ""; }

        public static string GetPartnerUserDefineFields(string alias, string separator) { return ""; }

        public static string GetInventoryUserDefineFields(string alias, string separator, bool withFreeItem, bool withUserDefine) { return ""; }
    }
}
