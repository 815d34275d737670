/*
 * Asks which user-defined fields a voucher's DTO has enabled, either as a list or as one string
 * built with an alias and separator, chosen by kind.
 */
using System.Collections.Generic;

namespace Ufida.T.EAP.Interface
{
    public enum UserDefineFieldsEnum { Insert, Select, Main, Detail, NormalField, ENABLED }

    /// <summary>自定义项（新）：某单据启用的自定义项字段</summary>
    public interface INewUserDefineFieldsService
    {
        IList<string> GetUserDefineFieldsList(string voucherName, string dtoName, UserDefineFieldsEnum kind);
        string GetUserDefineFields(string voucherName, string dtoName, string alias, string separator, UserDefineFieldsEnum kind);
    }
}
