/*
 * Entry points that fill reference properties on a voucher head or a detail list. The
 * implementation is chosen through SyncReferenceFactory from the runtime type of the DTO.
 */
using System.Collections.Generic;
using Ufida.T.EAP.Domains;
using Ufida.T.BAP.BusinessApplication.Util.SyncReference;
using Ufida.T.ME.DTO;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Dal;

namespace Ufida.T.ME.BE
{
    using DTO = Ufida.T.EAP.Domains.DTO;

    public static class SyncReferenceHelper
    {
        /// <summary>
        /// 单据头参照属性回传
        /// </summary>
        /// <param name="newDTO">单据新的dto</param>
        /// <param name="oldDTO">原单据dto</param>
        public static void SyncReferenceProperty(DTO newDTO, DTO oldDTO = null)
        {
            // A null head returns before the factory is consulted; oldDTO may be omitted.
            if (newDTO == null)
            {
                return;
            }
            ISyncReference syncRef = SyncReferenceFactory.GetInstance(newDTO);
            syncRef.SyncReferenceProperty(newDTO, oldDTO, true);
        }


        /// <summary>
        /// 单据体参照属性回传
        /// </summary>
        /// <typeparam name="T">单据类型</typeparam>
        /// <param name="detailList">单据体</param>
        public static void DetailProperty<T>(IList<T> detailList) where T : DTO
        {
            // An empty list returns early, so the factory never sees an empty collection.
            if (detailList.Count == 0)
            {
                return;
            }
            // The first element's type alone picks the implementation, so the whole list is
            // expected to share that type.
            ISyncReference syncRef = SyncReferenceFactory.GetInstance(detailList[0]);
            // The items are copied into an IList<DTO> because IList<T> is not covariant and cannot
            // be passed as IList<DTO> directly.
            IList<DTO> list = new List<DTO>();
            foreach (T anSend in detailList)
            {
                list.Add(anSend);
            }
            syncRef.SyncReferenceProperty(list);
        }

    }
}
