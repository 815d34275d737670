/*
 * Fixed, shared EnumItem instances for the sale receive types. Each has an Id equal to its field
 * name and a two-digit Code from 00 to 03.
 */
using Ufida.T.EAP.Domains;

namespace Ufida.T.SA.DTO
{
    /// <summary>销售收款方式（枚举 SaleReciveType 的项）。</summary>
    public static class SaleReciveType
    {
        public static readonly EnumItem Cash = new EnumItem { Id = "Cash", Code = "00" };
        public static readonly EnumItem Term = new EnumItem { Id = "Term", Code = "01" };
        public static readonly EnumItem Monthly = new EnumItem { Id = "Monthly", Code = "02" };
        public static readonly EnumItem FullsuScription = new EnumItem { Id = "FullsuScription", Code = "03" };
    }
}
