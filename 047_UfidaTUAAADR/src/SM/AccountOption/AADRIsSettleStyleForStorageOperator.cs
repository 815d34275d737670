/*
 * Operator whose constructor reads the ME metadata property IsSettleStyleForStorage and, when it
 * is "0", records a delete log for AA_DR_Store_StorageSettleStyle and then deletes every row of
 * that table; any other value changes nothing.
 */
using System.Collections.Generic;
using System.Collections;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Dal;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.Aop;

namespace Ufida.T.UA.AA.DR.SM.AccountOption
{
    public class AADRIsSettleStyleForStorageOperator : AbstractOperator
    {
        IList<object> list;
        /// <summary>
        /// Field initializers run before the constructor body, so this service exists when the
        /// constructor calls DeleteStorageSettleStyle.
        /// </summary>
        IClearDelLogTable iClearDelLogTable = ServiceFactory.getService<IClearDelLogTable>();

        public AADRIsSettleStyleForStorageOperator()
        {
            this.DeleteStorageSettleStyle();

        }

        private void DeleteStorageSettleStyle()
        {
            string isSettleStyleForStorage = Ufida.T.BAP.BusinessApplication.SM.AlterMetaData.MetaDataProcessor.GetProperty("ME", "IsSettleStyleForStorage");
            if (isSettleStyleForStorage == "0")
            {
                //清除删除日志
                iClearDelLogTable.AddObjectDeleteLog("AA_DR_Store_StorageSettleStyle", " and 1=1 ");

                string sql = "delete from AA_DR_Store_StorageSettleStyle";
                DBSession session = DBSessionFactory.getDBSession();
                session.execute(sql);
            }
        }
    }
}
