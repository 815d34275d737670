/*
 * Static entry points for refreshing reference properties on DTOs, plus a helper that turns an ID
 * list into quoted, comma-joined chunks for IN clauses. Header and detail refreshes take their
 * ISyncReference from SyncReferenceFactory, so they accept only the sales promotion DTO types it
 * recognizes; any other type raises that factory's business exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.BAP.BusinessApplication.Util.SyncReference;
using Ufida.T.EAP.Domains;

namespace Ufida.T.PR.BE
{
    /// <summary>
    /// 刷新引用属性帮助类
    /// </summary>
    public static class SyncReferenceHelper
    {
        /// <summary>
        /// 刷新单头
        /// </summary>
        /// <param name="newDTO"></param>
        /// <param name="oldDTO"></param>
        public static void SyncReferenceProperty(EAP.Domains.DTO newDTO, EAP.Domains.DTO oldDTO)
        {
            if (newDTO == null)
            {
                return;
            }
            // A null new DTO is ignored; otherwise both DTOs and true go to the implementation
            // chosen by newDTO's runtime type.
            SyncReferenceFactory.GetInstance(newDTO).SyncReferenceProperty(newDTO, oldDTO, true);
        }

        /// <summary>
        /// 刷新系统内已定义的自定义属性
        /// </summary>
        /// <param name="dtoList"></param>
        /// <param name="fieldsInfo">形式为：DTO别名,选择的属性1,选择的属性2,...,选择的属性n，多个拼成一个字符串，用冒号区分</param>
        public static void SyncReferenceProperty(IList<EAP.Domains.DTO> dtoList, Dictionary<string, string> fieldsInfo, ISyncReference syncReference)
        {
            // Here the caller picks the implementation, so the factory's type check does not
            // apply.
            syncReference.SyncReferenceProperty(dtoList, fieldsInfo);
        }

        /// <summary>
        /// 刷新表体
        /// </summary>
        /// <param name="detailList"></param>
        public static void DetailProperty<T>(IList<T> detailList) where T : Ufida.T.EAP.Domains.DTO
        {
            // An empty list does nothing; otherwise the implementation is chosen from the first
            // item alone, so the list is expected to hold a single DTO type.
            if (detailList.Count == 0)
            {
                return;
            }
            //1.根据具体的dto实例化刷新引用属性接口
            ISyncReference sr = SyncReferenceFactory.GetInstance(detailList[0]);
            IList<Ufida.T.EAP.Domains.DTO> tempList = new List<EAP.Domains.DTO>();
            foreach (T dto in detailList)
            {
                tempList.Add(dto as EAP.Domains.DTO);
            }
            sr.SyncReferenceProperty(tempList);
        }

        /// <summary>
        /// Quotes each non-empty ID with single quotes doubled, drops repeats, and groups the rest
        /// into chunks of at most count. With count 2 and IDs 1, 2, 1, 3: '1' and '2' fill the
        /// first chunk, the second 1 is skipped, and '3' opens a new chunk, giving "'1','2'" and
        /// "'3'". With no usable IDs the result is one empty string.
        /// </summary>
        public static IList<string> GetIdSqlList(IList<object> Ids, int count)
        {
            IList<List<string>> tempList = new List<List<string>>();
            IList<string> returnList = new List<string>();
            string tempStr = string.Empty;
            string returnStr = string.Empty;
            int listIndex = 0;
            //为临时列表增加一个初始化对象。
            tempList.Add(new List<string>());
            foreach (var id in Ids)
            {
                if (!string.IsNullOrEmpty(id.ToString()))
                {
                    tempStr = "'" + id.ToString().Replace("'", "''") + "'";
                    //过滤掉重复的id.
                    if (!tempList.Any(l => l.Contains(tempStr)))
                    {
                        //每拆分count个id，给临时列表增加一个初始化对象
                        if (tempList[listIndex].Count >= count)
                        {
                            tempList.Add(new List<string>());
                            listIndex++;
                        }
                        tempList[listIndex].Add(tempStr);
                    }
                }
            }
            //遍历临时列表属性，通过字符串拼接，返回该列表属性的sql字符串列表。
            foreach (List<string> strList in tempList)
            {
                returnStr = string.Join(",", strList.ToArray());
                returnList.Add(returnStr);
            }
            return returnList;
        }
    }
}
