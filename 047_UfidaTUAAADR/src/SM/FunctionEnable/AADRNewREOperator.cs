/*
 * Post-setting operator for the new retail function. The constructor runs Init, which reads both
 * retail flags and gathers companions. Operate sets the shared voucher visibility, runs the base
 * step, copies the flags onto each companion before running it, and finally hides ID 304 when new
 * retail is on.
 */
using System;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.BAP.Base.SM.Interface;

namespace Ufida.T.UA.AA.DR.SM.FunctionEnable
{
    /// <summary>
    /// 对帐套的业务应用后置操作。具体业务应用 是零售或旧零售。
    /// </summary>
    public class AADRNewREOperator : AADRREBaseOperator
    {


        public AADRNewREOperator()
        {
            this.Init();

        }


        public override void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            this.SetVisibleListForRetailBase();
            base.Operate(accountInfoDTO, dataStatus);
            // Copies both flags before each run, so every companion uses the values this instance
            // read in Init.
            foreach (var item in this.list)
            {

                AADRREBaseOperator op = item as AADRREBaseOperator;
                op.isNewReEnable = this.isNewReEnable;
                op.isReEnable = this.isReEnable;
                op.Operate(accountInfoDTO, dataStatus);


            }
            // Runs last, so under new retail ID 304 stays hidden even after
            // SetVisibleListForRetailBase has shown it.
            if (this.isNewReEnable)
            {
                DBSession session = DBSessionFactory.getDBSession();
                string sql = @"update eap_VoucherTable set Visible=0 where ID in (
                                '" + "304" + @"')";
                try
                {
                    session.executeNonQuery(sql);
                }
                catch (Exception e)
                {
                    throw new Exception(e.Message);

                }
            }
        }
    }//end class
}//end namespace
