/*
 * Id and name pair read for one common voucher template.
 */
namespace Ufida.T.Tool.Upgrade.HKJAPI.Models
{
    /// <summary>
    /// 常用凭证（凭证模板）
    /// </summary>
    public class ReferenceDocObj
    {
        public string id { get; set; }
        public string name { get; set; }
    }
}
