/*
 * Replaces a stored tax table with a downloaded one of the same name. A download must pass
 * CheckDate first. The old detail rows and head rows of that name are then deleted, and a new head
 * with its details is built from the download's strings and created through the entity.
 * RegisterFunction only writes a log line.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using Ufida.T.BAP.BusinessApplication.BusinessVoucher;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Logging;
using Ufida.T.WA.BE;
using Ufida.T.WA.DTO;

namespace Ufida.T.WA.BP
{
    /// <summary>税率表 BP</summary>
    public class TaxRateBP : BusinessVoucherBpBase<TaxRate, TaxRateDTO>
    {
        /// <summary>A downloaded table that passes its check replaces the stored table of its name.</summary>
        public void SetDefaultTaxRate(CloudTaxRateDTO cloudTax)
        {
            // A download that fails CheckDate returns at once and leaves the stored table as it
            // was.
            if (!cloudTax.CheckDate()) return;
            DBSession session = DBSessionFactory.getDBSession();
            // Details go first because they are found through a subselect on the heads of that
            // name. Once the heads are deleted, that subselect finds nothing.
            session.executeNonQuery("delete from WA_TaxRate_b where idTaxRateDTO in (select id from WA_TaxRate where name=@n)", new SqlParameter("@n", cloudTax.Name));
            session.executeNonQuery("delete from WA_TaxRate where name=@n", new SqlParameter("@n", cloudTax.Name));
            // BaseLine is parsed as a double, then rounded by Convert.ToInt32 to the nearest
            // integer, ties to even: "5000.5" gives 5000 and "5001.5" gives 5002.
            TaxRateDTO dto = new TaxRateDTO { Name = cloudTax.Name, BaseLine = Convert.ToInt32(Convert.ToDouble(cloudTax.BaseLine)), VoucherDate = DateTime.Parse(cloudTax.UpdateDate) };
            dto.FirstDetails = cloudTax.TaxRates.Select(r => new TaxRateDetailDTO { Code = r.Code, MinLine = Convert.ToDouble(r.Start), MaxLine = string.IsNullOrEmpty(r.End) ? 0 : Convert.ToDouble(r.End), TaxRate = Convert.ToDouble(r.RateValue), DelNumber = Convert.ToDouble(r.RateDel) }).ToList();
            // Creates the new head together with the detail lines set in FirstDetails.
            Be.Create(dto);
        }

        /// <summary>The tax table's menu function: its metadata is the platform's (logged).</summary>
        public void RegisterFunction() { LogManager.GetLogger(typeof(TaxRateBP)).Info("stand-in: RegisterFunction"); }
    }
}
