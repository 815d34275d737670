/*
 * Picks and runs the query that lists a member's related business records for one kind of source
 * document. A caller passes a source voucher code to Create, which maps each of seven fixed codes
 * to its own subclass and throws NotImplementedException for any other code. The caller then calls
 * FindByRelation on the returned object. Each subclass builds its filter through GetFindCondition,
 * which by default matches the member id, and adds its own extra filter and ordering before it
 * queries.
 */
using System;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Dal;

namespace Ufida.T.UA.AA.DR
{
    /// <summary>
    /// 会员更多页签按源单查询，抽象方法
    /// </summary>
    public abstract class AbstractFindMemberByRelation
    {
        /// <summary>
        /// Holds the source voucher codes that Create switches on; the values must stay distinct,
        /// since two equal constants as case labels would not compile.
        /// </summary>
        private class MemberAssociaEnum   //业务单据枚举
        {
            public const string MemberChangeCard = "AA1060_1";  //会员_变更卡
            public const string MemberRetail = "AA1060_2";  //会员零售
            public const string MemberIntegral = "AA1060_3";  //会员积分调整
            public const string MemberUpgrade = "AA1060_4";  //会员升级
            //会员储值
            public const string MemberStorage = "AA1060_5";
            //会员储值注销
            public const string MemberStorageLogout = "AA1060_6";
            //会员计次卡
            public const string MemberTimesCardDetail = "AA1060_7";

        }//end class MemberAssociaEnum  
        /// <summary>
        /// 按关联ID查询，需子类实现
        /// </summary>
        /// <param name="relationVoucherId"></param>
        /// <param name="selectedFields"></param>
        /// <param name="orderFields"></param>
        /// <returns></returns>
        public abstract UFTable FindByRelation(object relationVoucherId, string sourceCode, string selectedFields, string orderFields);

        /// <summary>
        /// 查询条件
        /// </summary>
        /// <param name="relationVoucherId"></param>
        /// <returns></returns>
        public virtual string GetFindCondition(object relationVoucherId, string sourceCode)
        {
            // Quotes the id as a string literal and doubles each single quote, so id 5 gives
            // Member.id='5' and O'B gives Member.id='O''B'; sourceCode is not read, and a null id
            // throws NullReferenceException at ToString.
            return "Member.id='" + relationVoucherId.ToString().Replace("'", "''") + "'";

        }

        /// <summary>
        /// 创建对应的类实例
        /// </summary>
        /// <param name="sourceVoucherCode">参照单据类型编码</param>
        /// <returns>参照单据对应的查询类</returns>
        public static AbstractFindMemberByRelation Create(string sourceVoucherCode)
        {
            // Each call builds a new instance; nothing is cached between calls.
            switch (sourceVoucherCode)
            {
                case MemberAssociaEnum.MemberChangeCard:  //会员_变更卡
                    {
                        return new FindMemberChangeCard();
                    }

                case MemberAssociaEnum.MemberIntegral:  //会员积分调整
                    {
                        return new FindMemberIntegral();
                    }

                case MemberAssociaEnum.MemberRetail:  //会员零售
                    {
                        return new FindMemberRetail();
                    }
                case MemberAssociaEnum.MemberUpgrade:  //会员升级
                    {
                        return new FindMemberUpgrade();
                    }
                case MemberAssociaEnum.MemberStorage:  //会员储值
                    {
                        return new FindMemberStorage();
                    }
                case MemberAssociaEnum.MemberTimesCardDetail:  //会员计次卡
                    {
                        return new FindMemberTimesCardDetail();
                    }
                case MemberAssociaEnum.MemberStorageLogout:  //会员储值注销
                    {
                        return new MemberStorageLogout();
                    }
                // Any code outside the seven constants, null included, lands here.
                default:
                    throw new NotImplementedException();
            }//end switch
        }//end method
    }//end class
}//ene namespace
