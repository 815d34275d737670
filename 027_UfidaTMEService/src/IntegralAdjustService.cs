using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.ME.BP;
using Ufida.T.ME.DTO;
using Ufida.T.ME.Interface;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.AA.DR.DTO;
using System.Collections.Generic;
using System.Collections;

namespace Ufida.T.ME.Service
{
    public class IntegralAdjustService : BusinessEntityServiceBase<IntegralAdjustBP, IntegralAdjustDTO>, IIntegralAdjust
    {
        /// <summary>
        /// 会员积分批量调整
        /// </summary>
        /// <param name="ids"></param>
        /// <param name="dto"></param>
        /// <returns></returns>
        public bool IntegralAdjust(string[] ids, IntegralAdjustDTO dto)
        {
            return Bp.IntegralAdjust(ids, dto);
        }

        /// <summary>
        /// 积分调整处理所有数据
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="searchStyle"></param>
        /// <returns></returns>
        public bool IntegralAdjustAllQuery(IntegralAdjustDTO dto, SearchStyle searchStyle)
        {
            return Bp.IntegralAdjustAllQuery (dto,searchStyle);
        }

        /// <summary>
        /// 积分调整接口
        /// </summary>
        /// <param name="memberDTOList"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public bool Create(IList<MemberDTO> memberDTOList, Dictionary<string, object> param)
        {
            return Bp.Create(memberDTOList, param);
        }

        /// <summary>
        /// 积分查询
        /// </summary>
        /// <param name="memberDTOList"></param>
        /// <returns></returns>
        public IList Query(IList<MemberDTO> memberDTOList)
        {
            return Bp.Query(memberDTOList);
        }

        /// <summary>
        /// 积分分页查询
        /// </summary>
        /// <param name="memberDTOList"></param>
        /// <param name="pageNum"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public MemberOpenAPIModel QueryPage(IList<MemberDTO> memberDTOList, int pageNum, int pageSize)
        {
            return Bp.QueryPage(memberDTOList, pageNum, pageSize);
        }

        /// <summary>
        /// 判断调整原因是否存在
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool IsExistAdjustReason(string name)
        {
            return Bp.IsExistAdjustReason(name);
        }
    }
}
