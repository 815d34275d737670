using Ufida.T.BAP.BusinessApplication.Util.SelectFields;

namespace Ufida.T.RE.BE
{
    /// <summary>
    /// SelectField助手
    /// </summary>
    public static class SelectFieldHelper
    {
        /// <summary>
        /// 获取SelectField
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GetSelectField(string key)
        {
            // Throws, or returns whatever the factory yields, when the key is unknown; keys used
            // here include "InventorySyncReference" and "UnitDefault".
            return SelectFieldFactory.GetInstance(key).GetSelectField();
        }
    }
}
