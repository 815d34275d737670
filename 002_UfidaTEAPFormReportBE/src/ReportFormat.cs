/*
 * Reads and writes the EAP_ReportFormat table (ReportID, FormatData, UpdateID) and keeps a
 * Hashtable of ReportFormatDTO keyed by ReportID in FormReportCacheManager. The cache key is
 * cacheKey, which is also the table name. Writes run an IF NOT EXISTS upsert built from the Create
 * and Update forms of SqlStringHelper, with values from CreateSqlParameter. A write that affects
 * rows then refreshes the cached entry through Updater. Reads try the cache first and fall back to
 * a SELECT. ReportEntity uses SqlStringHelper, CreateSqlParameter and UpdateCahce inside its own
 * transactions.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;
using Ufida.T.EAP.Dal;
using System.Collections;
using Ufida.T.EAP.FormReport.DTO;
using System.Data;
using Ufida.T.EAP.Data;

namespace Ufida.T.EAP.FormReport.BE
{
    /// <summary>
    /// æ•°æ®æ“作类
    /// </summary>
    [Serializable]
    public sealed class ReportFormat : ReportBusinessEntity
    {
        /// <summary>
        /// Serves both as the cache key and as the table name placed into the generated SQL.
        /// </summary>
        public const string cacheKey = "EAP_ReportFormat";
        #region Method 对外方法
        /// <summary>
        /// 创建数据库操作
        /// </summary>
        /// <param name="_ReportFormatDTO"></param>
        /// <returns></returns>
        public bool Create(ReportFormatDTO _ReportFormatDTO)
        {
            if (_ReportFormatDTO == null)
                return false;
            int _Return = -1;

            if (this.onCreate(_ReportFormatDTO))
            {

                StringBuilder temp = new StringBuilder();
                string _SqlStringTemp = "";
                // One batch inserts when no row has this ReportID and updates it otherwise;
                // @ReportID from CreateSqlParameter feeds the existence check and both branches.
                temp.Append(" If Not Exists(Select ReportID From EAP_ReportFormat Where ReportID= @ReportID)\r\n  Begin \r\n");
                temp.Append(this.SqlStringHelper(ReportBusinessEntity.BEOperateType.Create, _ReportFormatDTO)).Append("\r\n");
                temp.Append("End \r\n Else \r\n Begin\r\n");
                temp.Append(this.SqlStringHelper(ReportBusinessEntity.BEOperateType.Update, _ReportFormatDTO)).Append("\r\n");
                temp.Append("End \r\n");
                _SqlStringTemp = temp.ToString();
                SqlParameter[] _Parameter = this.CreateSqlParameter(_ReportFormatDTO);
                _Return = this.ExecuteQuery(_SqlStringTemp, _Parameter);
                if (_Return > 0)
                {
                    this.UpdateCache(_ReportFormatDTO);
                }
            }
            if (_Return <= 0)
                return false;
            return true;
        }

        private bool Delete(Guid reportID)
        {
            return false;
        }

        /// <summary>
        /// Builds exactly the three parameters named in both SqlStringHelper statements; FormatData
        /// is sent as SqlDbType.Image, a binary type.
        /// </summary>
        public SqlParameter[] CreateSqlParameter(ReportFormatDTO _ReportFormatDTO)
        {
            SqlParameter[] _ReturnParameter = new SqlParameter[3];

            _ReturnParameter[0] = new SqlParameter();
            _ReturnParameter[0].ParameterName = "@ReportID";
            _ReturnParameter[0].SqlDbType = SqlDbType.VarChar;
            _ReturnParameter[0].Value = _ReportFormatDTO.ReportID;

            _ReturnParameter[1] = new SqlParameter();
            _ReturnParameter[1].ParameterName = "@FormatData";
            _ReturnParameter[1].SqlDbType = SqlDbType.Image;
            _ReturnParameter[1].Value = _ReportFormatDTO.FormatData;

            _ReturnParameter[2] = new SqlParameter();
            _ReturnParameter[2].ParameterName = "@UpdateID";
            _ReturnParameter[2].SqlDbType = SqlDbType.VarChar;
            _ReturnParameter[2].Value = _ReportFormatDTO.UpdateID;

            return _ReturnParameter;
        }

        /// <summary>
        /// 获得主的查询语句
        /// </summary>
        /// <returns></returns>
        private static string GetSelectSqlMain()
        {
            // Result: " Select ReportID,FormatData,UpdateID From EAP_ReportFormat", to which
            // callers append a Where clause.
            StringBuilder temp = new StringBuilder();
            string _sql = string.Empty;
            temp.Append(" Select ");
            temp.Append("ReportID");
            temp.Append(",");
            temp.Append("FormatData");
            temp.Append(",");
            temp.Append("UpdateID");

            temp.Append(" From ");

            temp.Append(ReportFormat.cacheKey);

            _sql = temp.ToString();
            return _sql;
        }

        /// <summary>
        /// 更新Hashtable
        /// </summary>
        /// <param name="_HashTable"></param>
        /// <param name="_ReportFormatDTO"></param>
        private void Updater(Hashtable _HashTable, ReportFormatDTO _ReportFormatDTO)
        {
            // Overwrites an entry with the same ReportID or adds a new one, so a ReportID appears
            // at most once in the table.
            if (_HashTable.Contains(_ReportFormatDTO.ReportID))
            {
                _HashTable[_ReportFormatDTO.ReportID] = _ReportFormatDTO;
            }
            else
            {
                _HashTable.Add(_ReportFormatDTO.ReportID, _ReportFormatDTO);
            }
        }
        #endregion

        #region Method 本类中的一些常用方法

        /// <summary>
        /// Passes only when BeChanged reports no change; as BeChanged returns false, this returns
        /// true.
        /// </summary>
        internal bool onCreate(ReportFormatDTO _ReportFormatDTO)
        {
            if (this.BeChanged(_ReportFormatDTO))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 根据对应的ReportID进行Cache的更新操作
        /// </summary>
        /// <param name="_ReportBasicDTO"></param>
        internal void UpdateCache(ReportFormatDTO _ReportFormatDTO)
        {
            // Read, modify, write back: the Hashtable is fetched, changed through Updater, then
            // stored again with FormReportCacheManager.Update.
            Hashtable _HashTable = FormReportCacheManager.GetData(cacheKey);
            Updater(_HashTable, _ReportFormatDTO);
            FormReportCacheManager.Update(cacheKey, _HashTable);
        }

        internal void UpdateCahce(List<ReportFormatDTO> _List)
        {
            // Batch form used by ReportEntity: every DTO goes through Updater, and the cache is
            // stored back once at the end.
            Hashtable _HashTable = FormReportCacheManager.GetData(cacheKey);
            foreach (ReportFormatDTO ReportFormatDTO in _List)
            {
                Updater(_HashTable, ReportFormatDTO);
            }

            FormReportCacheManager.Update(cacheKey, _HashTable);
        }


        /// <summary>
        /// ReportFormat构造函数
        /// </summary>
        public ReportFormat()
        {
        }

        #endregion



        #region 根据DTO更新对应的DataObject 会自动更新数据库
        public bool BeChanged(ReportFormatDTO _ReportFormatDTO)
        {
            return false;
        }

        /// <summary>
        /// 根据对应的ReportID进行UpdateReportFormat
        /// 如果ReportFormat存在的话对应的KEYDATA\DATA也是存在的
        /// </summary>
        /// <param name="_ReportBasicDTO"></param>
        public bool Update(ReportFormatDTO _ReportFormatDTO)
        {
            if (_ReportFormatDTO == null)
                return false;
            int _Return = -1;
            if (this.onCreate(_ReportFormatDTO))
            {
                StringBuilder temp = new StringBuilder();
                temp.Append(" If Not Exists(Select ReportID From EAP_ReportFormat Where ReportID= @ReportID)\r\n  Begin \r\n");
                temp.Append(this.SqlStringHelper(ReportBusinessEntity.BEOperateType.Create, _ReportFormatDTO)).Append("\r\n");
                temp.Append("End \r\n Else \r\n Begin\r\n");
                temp.Append(this.SqlStringHelper(ReportBusinessEntity.BEOperateType.Update, _ReportFormatDTO)).Append("\r\n");
                temp.Append("End \r\n");
                string _SqlStringTemp = temp.ToString();
                SqlParameter[] _Parameter = this.CreateSqlParameter(_ReportFormatDTO);

                _Return = this.ExecuteQuery(_SqlStringTemp, _Parameter);
                if (_Return > 0)
                {
                    this.UpdateCache(_ReportFormatDTO);
                }
            }
            if (_Return <= 0)
                return false;
            return true;
        }

        /// <summary>
        /// 根据对应的DTO生成并创建或者更新对应的Insert语句
        /// </summary>
        /// <param name="_BEOperateType"></param>
        /// <param name="_ReportFormatDTO"></param>
        public string SqlStringHelper(ReportBusinessEntity.BEOperateType _BEOperateType, ReportFormatDTO _ReportFormatDTO)
        {

            string _SqlStringTemp = string.Empty;

            StringBuilder temp = new StringBuilder();

            switch (_BEOperateType)
            {

                case BEOperateType.Create:

                    temp.Append("Insert Into ");
                    temp.Append(cacheKey);
                    temp.Append(" ( ");

                    temp.Append("ReportID");
                    temp.Append(",");
                    temp.Append("FormatData");
                    temp.Append(",");
                    temp.Append("UpdateID");

                    temp.Append(" ) ");

                    temp.Append(" Values(");

                    temp.Append("@ReportID");
                    temp.Append(",");
                    temp.Append("@FormatData");
                    temp.Append(",");
                    temp.Append("@UpdateID");

                    temp.Append(") ");

                    _SqlStringTemp = temp.ToString();

                    break;
                case BEOperateType.Update:

                    temp.Append("Update ");
                    temp.Append(cacheKey);
                    temp.Append(" Set ");

                    temp.Append("ReportID");
                    temp.Append("=");
                    temp.Append("@ReportID");
                    temp.Append(",");
                    temp.Append("FormatData");
                    temp.Append("=");
                    temp.Append("@FormatData");
                    temp.Append(",");
                    temp.Append("UpdateID");
                    temp.Append("=");
                    temp.Append("@UpdateID");

                    temp.Append("   ");

                    temp.Append(" Where ");

                    temp.Append("ReportID");
                    temp.Append("=");
                    temp.Append("@ReportID");

                    _SqlStringTemp = temp.ToString();

                    break;
                case BEOperateType.Delete:
                    break;
                default:
                    break;

            }
            return _SqlStringTemp;
        }

        /// <summary>
        /// 根据对应的DTO生成并创建或者更新对应的特殊用到的语句
        /// </summary>
        /// <param name="_ReportID"></param>
        /// <param name="_BEOperateType"></param>
        /// <returns></returns>
        public static string SqlStringHelper(Guid reportID, BEOperateType _BEOperateType)
        {

            string _SqlStringTemp = string.Empty;

            switch (_BEOperateType)
            {

                case BEOperateType.Delete:
                    _SqlStringTemp = "Delete From EAP_ReportFormat Where ReportID='" + reportID + "'";

                    break;

                case BEOperateType.Select:
                    _SqlStringTemp = ReportFormat.GetSelectSqlMain() + " Where ReportID='" + reportID + "'";
                    break;

                default:
                    break;

            }
            return _SqlStringTemp;
        }

        #endregion

        #region 提取相关的DTO

        /// <summary>
        /// 根据对应的Report获得ReportFormat,先从Cache可能取的试试
        /// </summary>
        /// <param name="_ReportID"></param>
        /// <returns></returns>
        public ReportFormatDTO GetReportFormatByID(Guid reportID)
        {
            // The cache is checked under reportID.ToString(). On a miss, the first row read from
            // the table is added to the Hashtable under that DTO's ReportID and returned; with no
            // row the result is null.
            Hashtable _HashTable = FormReportCacheManager.GetData(cacheKey);
            if (_HashTable.Contains(reportID.ToString()))
            {
                return _HashTable[reportID.ToString()] as ReportFormatDTO;
            }

            string _SqlStringTemp = ReportFormat.GetSelectSqlMain() + " Where ReportID ='" + reportID.ToString() + "'";

            Ufida.T.EAP.Data.UFTable _UFTable = ReportBusinessEntity.GetData(_SqlStringTemp);

            List<ReportFormatDTO> _DTOList = FormReportAdapter<ReportFormatDTO>.AdaptToList(_UFTable);

            if (_DTOList.Count > 0)
            {
                //将元素加入到缓存中去
                _HashTable.Add(_DTOList[0].ReportID, _DTOList[0]);
                return _DTOList[0];
            }
            return null;
        }


        /// <summary>
        /// Returns the cached DTOs only when every id was found in the cache. Otherwise any partial
        /// hits are discarded and all ids are queried in one IN list with quotes doubled. Rows read
        /// here are not added to the cache.
        /// </summary>
        public List<ReportFormatDTO> GetReportFormatByID(List<string> idList)
        {
            List<ReportFormatDTO> _FormatDTOList = new List<ReportFormatDTO>();
            foreach (string _TemporaryID in idList)
            {
                Hashtable _HashTable = FormReportCacheManager.GetData(cacheKey);
                if (_HashTable.Contains(_TemporaryID.ToString()))
                {
                    _FormatDTOList.Add((ReportFormatDTO)_HashTable[_TemporaryID.ToString()]);
                }
            }
            if (_FormatDTOList.Count > 0 && _FormatDTOList.Count == idList.Count)
            {
                return _FormatDTOList;
            }
            string _FilterString = "";
            string _SqlStringTemp = "";
            StringBuilder _StringBuilder = new StringBuilder();
            foreach (string _TemporaryID in idList)
            {
                _StringBuilder.Append("'").Append(_TemporaryID.Replace("'", "''")).Append("',");
            }
            _FilterString = _StringBuilder.ToString();
            // Drops the trailing comma, so ids a and b give 'a','b'.
            if (_FilterString.EndsWith(","))
            {
                _FilterString = _FilterString.Substring(0, _FilterString.Length - 1);
            }
            _SqlStringTemp = ReportFormat.GetSelectSqlMain() + " Where ReportID in (" + _FilterString + ")";
            Ufida.T.EAP.Data.UFTable _UFTable = ReportBusinessEntity.GetData(_SqlStringTemp);
            // When the query returns no DataTable, the list still holding any partial cache hits
            // is returned.
            if (_UFTable.DataTable != null)
            {
                _FormatDTOList = FormReportAdapter<ReportFormatDTO>.AdaptToList(_UFTable);
            }
            return _FormatDTOList;

        }
        #endregion

    }
}
