/*
 * Declares four overloads that each return a select-field string, chosen by DTO, property, voucher
 * or details names.
 */
namespace Ufida.T.PBC.BE
{
    public interface ISelectField
    {
        string GetSelectFieldEx(string dtoName, string propertyName);

        string GetSelectField();

        string GetSelectField(string dtoName);

        string GetSelectField(string voucherName, string detailsName);
    }
}
