namespace Ufida.T.DI.DTO.RRA
{
    /// <summary>门店补货规则设置</summary>
    [Ufida.T.EAP.Domains.Table("DI_RRARuleSet_Store")]
    public class RRARuleSet_StoreDTO : Ufida.T.EAP.Domains.DTO { }

    /// <summary>客户补货规则设置</summary>
    [Ufida.T.EAP.Domains.Table("DI_RRARuleSet_Customer")]
    public class RRARuleSet_CustomerDTO : Ufida.T.EAP.Domains.DTO { }

    /// <summary>补货优先级</summary>
    [Ufida.T.EAP.Domains.Table("DI_ReplenishmentPriorityLevelLevel")]
    public class ReplenishmentPriorityLevelDTO : Ufida.T.EAP.Domains.DTO { }
}
