using Ufida.T.BAP.BusinessApplication.Util.SelectFields;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;

namespace Ufida.T.PR.BE
{
    public static class SelectFieldHelper
    {
        /// <summary>
        /// Always uses the "DefaultSelectField" factory entry, keyed by voucher and detail names.
        /// </summary>
        public static string GetSelectField(string voucherName, string detailsName)
        {
            return SelectFieldFactory.GetInstance("DefaultSelectField").GetSelectField
                (voucherName, detailsName);
        }

        /// <summary>
        /// Here the factory entry is picked by key and the fields by DTO and property name.
        /// </summary>
        public static string GetSelectField(string key, string dtoName,string propertyName)
        {
            return SelectFieldFactory.GetInstance(key).GetSelectFieldEx
                (dtoName, propertyName);
        }

        /// <summary>
        /// 单个选项
        /// </summary>
        /// <param name="key">约定的字段字符串</param>
        /// <returns>约定的字段字符串</returns>
        public static string GetSelectField(string key)
        {
            return SelectFieldFactory.GetInstance(key).GetSelectField();
        }
    }
}
