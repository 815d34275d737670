/*
 * Carries the per-run values handed to a processor's Invoke: account number and name, device id,
 * key, store id and name, POS id and a SQLite connection. These are plain get/set properties with
 * no checks, so any of them may be null unless the caller sets it. GeneralProcessor takes
 * SQLiteCon as the source of its rows and runs commands on it without opening it, so it has to be
 * open already.
 */
using System;
using System.Data.SQLite;

namespace Ufida.T.EAP.Sync.BE
{
    public class ProcessorContext
    {
        #region 属性
        private Int32 accNum;

        public Int32 AccNum
        {
            get { return accNum; }
            set { accNum = value; }
        }
        private string accName;

        public string AccName
        {
            get { return accName; }
            set { accName = value; }
        }
        private string deviceId;

        public string DeviceId
        {
            get { return deviceId; }
            set { deviceId = value; }
        }
        private string key;

        public string Key
        {
            get { return key; }
            set { key = value; }
        }
        private string idStore;
        /// <summary>
        /// 门店ID
        /// </summary>
        public string IdStore
        {
            get { return idStore; }
            set { idStore = value; }
        }
        /// <summary>
        /// The source connection that GeneralProcessor reads its pages from.
        /// </summary>
        private SQLiteConnection sQLiteCon;
        /// <summary>
        /// 参照信息
        /// </summary>
        public SQLiteConnection SQLiteCon
        {
            get { return sQLiteCon; }
            set { sQLiteCon = value; }
        }
        private string storeName;
        /// <summary>
        /// 门店名称
        /// </summary>
        public string StoreName
        {
            get { return storeName; }
            set { storeName = value; }
        }
        private string idPos;
        /// <summary>
        /// ifPos=='true'时表示POSID
        /// </summary>
        public string IDPos
        {
            get { return idPos; }
            set { idPos = value; }
        }
        #endregion
    }
}
