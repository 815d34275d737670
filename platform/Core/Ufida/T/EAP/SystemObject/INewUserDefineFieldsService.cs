using System.Collections.Generic;

namespace Ufida.T.EAP.SystemObject
{
    public enum UserDefineFieldsEnum { Main, Detail }

    /// <summary>自定义项（新）</summary>
    public interface INewUserDefineFieldsService
    {
        IList<string> GetUserDefineFieldsList(string voucherName, string dtoName, UserDefineFieldsEnum kind);
    }
}
