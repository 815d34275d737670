/*
 * States passed to IVoucherMessageRule.SendMessage, which VoucherMessageRuleService only logs.
 */
namespace Ufida.T.SM.MessageCenter.DTO
{
    public enum SendState { Add, Pass, Additive }
}
