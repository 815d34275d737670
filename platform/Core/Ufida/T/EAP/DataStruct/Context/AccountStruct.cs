/*
 * Holds an account's number, name, data source and login period; the other partial part of the
 * same class adds the remaining members.
 */
namespace Ufida.T.EAP.DataStruct.Context
{
    /// <summary>账套：编号、名称、数据源</summary>
    public partial class AccountStruct
    {
        public int AccountNum { get; set; }
        public string AccountName { get; set; }
        public string DsName { get; set; }
        public string RegionDomain { get; set; }
        public int QuantityPrecision { get; set; }

        /// <summary>The period of the login date.</summary>
        public Ufida.T.SM.PeriodSetting.DTO.PeriodDTO LoginPeriod { get; set; }
    }
}
