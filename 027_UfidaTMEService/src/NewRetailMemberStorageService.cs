/*
 * Serves new retail clients with three member stored-value operations: saving a voucher through
 * SaveMemberStorageForNewRetail, computing the present (bonus) amount for a proposed stored-value
 * amount, and returning a voucher found by ID as JSON. GetThisPresentAmount reads its inputs from
 * a JSON string and rejects a request that has neither a member code nor an ID. It asks the BP for
 * the amount only when the stored-value text parses as a decimal, and it reports its elapsed time
 * through LogPerformance.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Ufida.T.DR.Base;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.ME.BE;
using Ufida.T.ME.BP;
using Ufida.T.ME.DTO;
using Ufida.T.ME.Interface;

namespace Ufida.T.ME.Service
{
    public class NewRetailMemberStorageService : INewRetailMemberStorage
    {
        public string Save(MemberStorageDTO dto)
        {
            var bp = new SaveMemberStorageForNewRetail(dto);
            return bp.Execute();
        }

        /// <summary>
        /// 获取本次赠送金额
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public Dictionary<string, object> GetThisPresentAmount(string parameter)
        {
            var sw = new Stopwatch();
            sw.Start();

            // JObject.Parse throws on malformed JSON. A missing key gives a null token, which
            // Convert.ToString turns into an empty string, so a missing key is caught by the empty
            // checks below.
            JObject parameterDTO = JObject.Parse(parameter);
            string thisStorageAmount = Convert.ToString(parameterDTO["ThisStorageAmount"]);
            string memberCode = Convert.ToString(parameterDTO["memberCode"]);
            string memberId = Convert.ToString(parameterDTO["memberId"]);
            //会员编码、id都为空时 就不查询了
            if (string.IsNullOrEmpty(memberCode) && string.IsNullOrEmpty(memberId))
            {
                throw new BusinessException("RE_DST_001", "参数memberCode或memberId不能全部为空");
            }

            decimal parseResult = new decimal();
            string thisPresentAmount = string.Empty;
            // A non-numeric amount such as "abc" skips the rule lookup, and the result then
            // carries an empty ThisPresentAmount instead of an error. The parsed decimal is not
            // used: the original text is what gets passed on.
            if (decimal.TryParse(thisStorageAmount, out parseResult))
            {
                thisPresentAmount = new MemberStorageBP().GetSingleMemberStorageRules(thisStorageAmount, memberCode, SafeConvert.SafeInt(memberId));
            }

            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("ThisPresentAmount", thisPresentAmount);

            LogPerformance.Info("GetThisPresentAmount", sw);
            return dict;
        }

        /// <summary>
        /// 根据ID查询单据
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string FindByID(string id)
        {
            MemberStorageDTO dto = new MemberStorageBP().FindById(id);
            return JsonConvertHelper.GetInstance().SerializeObject(dto, true, true);
        }
    }
}
