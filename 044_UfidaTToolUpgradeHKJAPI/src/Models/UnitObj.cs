/*
 * Id and name pair read for one unit of measure.
 */
namespace Ufida.T.Tool.Upgrade.HKJAPI.Models
{
    /// <summary>
    /// 计量单位
    /// </summary>
    public class UnitObj
    {
        public string id { get; set; }
        public string name { get; set; }
    }
}
