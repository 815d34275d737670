/*
 * Returns the select-field string produced by SelectFieldFactory's instance for the given key.
 */
using Ufida.T.BAP.BusinessApplication.Util.SelectFields;
using Ufida.T.EAP.ErrorInfo;

namespace Ufida.T.ME.BE
{
    public static class SelectFieldHelper
    {
        public static string GetSelectField(string key)
        {
            return SelectFieldFactory.GetInstance(key).GetSelectField();
        }
    }
}
