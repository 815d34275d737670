namespace Ufida.T.AA.DTO
{
    /// <summary>往来单位的类型（AA_Partner.PartnerType 存其名）。</summary>
    public enum PartnerTypeEnum { Supplier, Customer, SupplierAndCustomer }
}
