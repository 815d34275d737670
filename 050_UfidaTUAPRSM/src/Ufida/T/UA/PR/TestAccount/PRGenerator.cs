/*
 * Runs sales promotion test-data generation for eight promotion kinds in a fixed order. For each
 * kind it logs a start message and sets the progress state under "PR". It then constructs that
 * kind's generator and hands it the description found under a key such as "SingleDiscount", and
 * afterwards logs an end message.
 */
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.DTOPersister;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Interface;
using Ufida.T.PR.Interface;
using Ufida.T.AA.DR.Interface;
using Ufida.T.AA.Interface;
using Ufida.T.PR.DTO;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.BAP.Test.TestAccount;

namespace Ufida.T.UA.PR.TestAccount
{
    public class PRGenerator : AbstractModelGenerator
    {
        public override void Generate()
        {
            string tmpStr = "开始生成促销方案";
            Loger.Write(tmpStr);
            tmpStr = "开始生成单品打折";

            Loger.Write(tmpStr);
            // SetState reports progress under the "PR" group with this step's label before the
            // step's generator runs.
            base.SetState("PR", "单品打折");

            SingleDiscountGenerator singleDisGen = new SingleDiscountGenerator();
            // The description is looked up by the kind's key name. Nothing here catches
            // exceptions, so one escaping a step's GenerateEntity call skips every later step and
            // the closing log messages.
            singleDisGen.GenerateEntity(this.GetDescription("SingleDiscount"));

            tmpStr = "生成单品打折结束";
            Loger.Write(tmpStr);

            tmpStr = "开始生成单品返现";

            Loger.Write(tmpStr);
            base.SetState("PR", "单品返现");

            SingleCashBackGenerator singleCasGen = new SingleCashBackGenerator();
            singleCasGen.GenerateEntity(this.GetDescription("SingleCashBack"));

            tmpStr = "生成单品返现结束";
            Loger.Write(tmpStr);
            tmpStr = "开始生成整单返现";

            Loger.Write(tmpStr);
            base.SetState("PR", "整单返现");

            WholeCashBackGenerator wholeCasGen = new WholeCashBackGenerator();
            wholeCasGen.GenerateEntity(this.GetDescription("WholeCashBack"));

            tmpStr = "生成整单返现结束";
            Loger.Write(tmpStr);
            tmpStr = "开始生成组合满返";

            Loger.Write(tmpStr);
            base.SetState("PR", "组合满返");

            // This step's key is "TrussFullCashBack", and the pairing of key and generator must
            // stay aligned when steps are reordered or added.
            TrussFullCashBackGenerator trussCasGen = new TrussFullCashBackGenerator();
            trussCasGen.GenerateEntity(this.GetDescription("TrussFullCashBack"));
            tmpStr = "生成组合满返结束";
            Loger.Write(tmpStr);
            tmpStr = "开始生成整单满单品优惠";

            Loger.Write(tmpStr);
            base.SetState("PR", "整单满单品优惠");

            WholeFullSingleDiscountGenerator FullSinDisGen = new WholeFullSingleDiscountGenerator();
            FullSinDisGen.GenerateEntity(this.GetDescription("WholeFullSingleDiscount"));

            tmpStr = "生成整单满单品优惠结束";
            Loger.Write(tmpStr);
            tmpStr = "开始生成单品满赠";

            Loger.Write(tmpStr);
            base.SetState("PR", "单品满赠");

            SingleFullGiftGenerator singleFullGiftGen = new SingleFullGiftGenerator();
            singleFullGiftGen.GenerateEntity(this.GetDescription("SingleFullGift"));

            tmpStr = "生成单品满赠结束";
            Loger.Write(tmpStr);
            tmpStr = "开始生成整单满赠";

            Loger.Write(tmpStr);
            base.SetState("PR", "整单满赠");

            WholeFullGiftGenerator wholeFullGiftGen = new WholeFullGiftGenerator();
            wholeFullGiftGen.GenerateEntity(this.GetDescription("WholeFullGift"));

            tmpStr = "生成整单满赠结束";
            Loger.Write(tmpStr);
            tmpStr = "开始生成组合满赠";

            Loger.Write(tmpStr);
            base.SetState("PR", "组合满赠");

            TrussFullGiftGenerator trussFullGiftGen = new TrussFullGiftGenerator();
            trussFullGiftGen.GenerateEntity(this.GetDescription("TrussFullGift"));

            tmpStr = "生成组合满赠结束";
            Loger.Write(tmpStr);

            tmpStr = "生成促销方案结束";
            // The closing message is written only when all eight steps return normally.
            Loger.Write(tmpStr);
        }
    }
}
