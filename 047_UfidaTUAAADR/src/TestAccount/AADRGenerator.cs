/*
 * Builds the distribution-retail base archives in a fixed sequence: stores, then member types,
 * then members. Each step uses its own entity generator, fed by the description registered under
 * its key. Before each step it logs a start message and sets the AADR progress state, and
 * afterwards it logs an end message.
 */
using Ufida.T.BAP.Test.TestAccount;

namespace Ufida.T.UA.AA.DR.TestAccount
{
    public class AADRGenerator : AbstractModelGenerator
    {
        #region IGenerator 成员

        public override void Generate()
        {
            string message = "开始生成分销零售基础档案";
             Loger.Write(message);

            //门店档案
            message = "开始生成门店档案";
            Loger.Write(message);
            SetState("AADR", "门店档案");
            StoreGenerator storeGenerator = new StoreGenerator();
            storeGenerator.GenerateEntity(GetDescription("Store"));
            message = "生成门店档案结束";
            Loger.Write(message);

            //会员类型档案
            message = "开始生成会员类型档案";
            Loger.Write(message);
            SetState("AADR", "会员类型档案");
            // Member types must exist before members, because MemberGenerator reads the non-system
            // member types it assigns.
            MemberTypeGenerator memberTypeGenerator = new MemberTypeGenerator();
            memberTypeGenerator.GenerateEntity(GetDescription("MemberType"));
            message = "生成会员类型档案结束";
            Loger.Write(message);

            //会员档案
            message = "开始生成会员档案";
            Loger.Write(message);
            SetState("AADR", "会员档案");
            MemberGenerator memberGenerator = new MemberGenerator();
            memberGenerator.GenerateEntity(GetDescription("Member"));
            message = "生成会员档案结束";
            Loger.Write(message);
        }

        #endregion
    }
}
