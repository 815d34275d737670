using System;
using Ufida.T.DI.DTO;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.UA.DI.Common;

namespace Ufida.T.Examples
{
    /// <summary>
    /// 048: auto-assign batches to distribution lines (J178) on the data source "example" with the option AutoConfirmBatchNumberMode on.
    /// Input: the lines as code:batch, e.g. `2:B2 1:B1 3:`. Lines with a batch are kept; the others go to the batch service
    /// (the platform's stand-in, which assigns none).
    /// </summary>
    public static class Example048
    {
        public static void Run(string[] input)
        {
            TPContext.Current.SetUser(new UserInfo { UserID = "1", Name = "demo", DataSource = "example" });
            DBSessionFactory.getDBSession().executeNonQuery("delete from eap_accInformation where name='AutoConfirmBatchNumberMode'; insert into eap_accInformation(name,value,SysID) values ('AutoConfirmBatchNumberMode','1','ST')");
            DistributionDTO dto = new DistributionDTO();
            foreach (string line in input) dto.DistributionDetails.Add(new DistributionDetailDTO { Code = line.Split(':')[0], Batch = line.Split(':')[1] });
            AllocateBatchHelper.AutoAllocateBatchForDistribution(dto);
            foreach (DistributionDetailDTO d in dto.DistributionDetails) Console.WriteLine(d.Code + " " + d.Batch);
        }
    }
}
